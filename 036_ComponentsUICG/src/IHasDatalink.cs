namespace Components.UI.CG
{
    #region Interface IHasDatalink
    /// <summary>
    ///     The effect and presenter interfaces
    ///     implement this interface.
    /// </summary>
    public interface IHasDatalink
    {
        /// <summary>
        ///     Needs to be updated when a
        ///     datalink is triggered.
        /// </summary>
        void OnDataLinkChanged();
    }
    #endregion
}
