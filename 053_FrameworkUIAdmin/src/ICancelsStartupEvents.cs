namespace Framework.UI.Admin
{
    /// <summary>
    /// A main window whose start-up work (automatic open of the last session, launches) the
    /// application can call off, as it does when a licence check fails during start-up.
    /// </summary>
    public interface ICancelsStartupEvents
    {
        void CancelStartupEvents();
    }
}
