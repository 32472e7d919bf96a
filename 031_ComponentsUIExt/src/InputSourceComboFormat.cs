namespace Components.UI.Ext
{
    /// <summary>
    /// Sets which formats an input's source menu lists from the kind of source the input has
    /// selected: the external formats for an external source, the NDI formats for an NDI source,
    /// the media formats for a media source; a followed source takes the formats of the kind it
    /// follows. The replay (025) calls it when a source is chosen.
    /// </summary>
    public static class InputSourceComboFormat
    {
        public static void SetInputSourceComboFormatType(ExternalInputSourceController extInputSrcController)
        {
            ExternalSourceModel externalSourceModel = extInputSrcController?.CurrentExternalSource as ExternalSourceModel;
            if (externalSourceModel == null)
                return;

            InputSourceType srcType = extInputSrcController.GetSelectedSourceType();
            if (srcType == InputSourceType.None)
                return;

            if (srcType == InputSourceType.FollowSource && externalSourceModel is FollowInputModel followInputModel)
            {
                followInputModel.ComboFormatType = FormatFor(followInputModel.InputSourceType);
                return;
            }
            externalSourceModel.ComboFormatType = FormatFor(srcType);
        }

        private static ComboFormatType FormatFor(InputSourceType srcType)
        {
            switch (srcType)
            {
                case InputSourceType.ExtSource:
                    return ComboFormatType.ExtFormatType;
                case InputSourceType.NDISource:
                    return ComboFormatType.NDIType;
                case InputSourceType.MediaSource:
                    return ComboFormatType.MediaType;
                default:
                    return ComboFormatType.None;
            }
        }
    }
}
