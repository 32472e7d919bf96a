using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Ext
{
    /// <summary>
    /// Sets which formats an input's source menu lists from the kind of source the input has
    /// selected: its hardware formats for an external source, audio or video formats for an NDI
    /// source, the media file formats for a media source; a followed source takes the formats of
    /// the kind it follows. The hosts (025, 051, 022) call it when a source is chosen.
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
                followInputModel.ComboFormatType = FormatFor(followInputModel.InputSourceType, followInputModel.Type);
                return;
            }
            externalSourceModel.ComboFormatType = FormatFor(srcType, externalSourceModel.Type);
        }

        private static ComboFormatType FormatFor(InputSourceType srcType, TypeEnum type)
        {
            switch (srcType)
            {
                case InputSourceType.ExtSource:
                    return ComboFormatType.HardwareInput;
                case InputSourceType.NDISource:
                    return type == TypeEnum.Audio ? ComboFormatType.Audio : ComboFormatType.Video;
                case InputSourceType.MediaSource:
                    return ComboFormatType.MediaFile;
                default:
                    return ComboFormatType.None;
            }
        }
    }
}
