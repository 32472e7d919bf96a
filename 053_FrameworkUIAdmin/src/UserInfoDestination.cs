namespace Framework.UI.Admin
{
    /// <summary>
    /// The default value is ZennoNia, so an unset destination never includes Brivavan.
    /// </summary>
    public enum UserInfoDestination
    {
        /// <summary>
        /// Send to ZennoNia only
        /// </summary>
        ZennoNia,
        /// <summary>
        /// Sent to Brivavan only
        /// </summary>
        Brivavan,
        /// <summary>
        /// Sent to ZennoNia and Brivavan
        /// </summary>
        All
    }
}
