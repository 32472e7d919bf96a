// Stand-in for Framework.Publishing's site plug-in runner: the sites' plug-in programs (which keep the sign-in tokens) are not here.
namespace Framework.Publishing
{
    /// <summary>
    /// Runs a site's plug-in program (in <c>appDir</c>). No plug-in is here, so there is no token
    /// to delete and nothing is run.
    /// </summary>
    public class Plugin
    {
        /// <summary>
        /// Deletes the token of an account (by its id) that signed in through the browser or not.
        /// </summary>
        public void DeleteToken(string appDir, string accountID, bool fromBrowser)
        {
        }

        /// <summary>
        /// Deletes the token kept for a user name.
        /// </summary>
        public void DeleteToken(string appDir, string userName)
        {
        }
    }
}
