using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Sets the join encryption key on POST.
/// </summary>
[Post("join/set_encryption_key")]
[DisplayName("Join Set Encryption Key")]
[Description("Sets the join encryption key on POST.")]
public sealed class JoinSetEncryptionKey(ConnectionViewModel subject) : BaseEndpoint<ConnectionViewModel>(subject, x => nameof(Subject.EncryptionKey))
{
    /// <summary>
    /// The key value is never echoed back, even on success.
    /// </summary>
    public override bool HideValue => true;

    /// <summary>
    /// When provided on a POST request with a valid encryption key string, the encryption key will be set.
    /// </summary>
    [DisplayName("Encryption Key")]
    [Parameter("value", false, "some encryption key", "The encryption key string value.")]
    [Description("Returns success on setting the encryption key. Does not return the current encryption key value.")]
    public string? EncryptionKey { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // An empty string is rejected the same way as null. Use the clear endpoint to blank the
        // key.
        if (string.IsNullOrEmpty(EncryptionKey))
        {
            serviceResponse.SetError("Provided value was null.");
            return;
        }

        Subject.EncryptionKey = EncryptionKey;
        serviceResponse.SetContent("Join encryption key set.");
    }
}
