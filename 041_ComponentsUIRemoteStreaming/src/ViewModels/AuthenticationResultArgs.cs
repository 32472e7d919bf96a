/*
 * Immutable result of an authentication step: a message plus a success flag that defaults to true
 * when only the message is given.
 */
namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed class AuthenticationResultArgs
    {
        public bool IsSuccessful { get; private set; }
        public string Message { get; private set; }

        public AuthenticationResultArgs(string message, bool isSuccessful = true)
        {
            this.Message = message;
            this.IsSuccessful = isSuccessful;
        }
    }
}
