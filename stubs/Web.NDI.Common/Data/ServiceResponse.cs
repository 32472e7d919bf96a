// Replacement for Web.NDI.Common's service reply, written from its callers.
namespace Web.NDI.Common.Data
{
    /// <summary>
    /// The reply of one call: its content, and the error when the call failed. It is sent as JSON
    /// ({"content": ..., "error": ...}); a reply with an error is a bad request.
    /// </summary>
    public sealed class ServiceResponse
    {
        public object Content { get; private set; }

        public string Error { get; private set; }

        public void SetContent(object content)
        {
            Content = content;
        }

        public void SetError(string error)
        {
            Error = error;
        }

        public void SetContentAndError(object content, string error)
        {
            Content = content;
            Error = error;
        }
    }
}
