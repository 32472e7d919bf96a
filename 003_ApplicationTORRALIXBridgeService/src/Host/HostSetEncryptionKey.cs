/*
 * Sets the host view model's encryption key from a POST value, with HideValue overridden to true
 * as in the clear-key endpoint. Replies are fixed text or a bare error, so this code never puts
 * the key itself into the response.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host EncryptionKey API endpoint. POST.
/// </summary>
[DisplayName("Host Set Encryption Key")]
[Post("host/set_encryption_key")]
[Description("Sets the host's encryption key on POST.")]
public sealed class HostSetEncryptionKey : BaseEndpoint<HostViewModel>
{
    public HostSetEncryptionKey(HostViewModel subject) : base(subject, x => nameof(HostViewModel.EncryptionKey))
    {
    }

    public override bool HideValue => true;

    [DisplayName("Encryption Key")]
    [Parameter("value", false, "some encryption key", "The encryption key string value.")]
    [Description("Returns success on setting the encryption key. Does not return the current encryption key value.")]
    public string EncryptionKey { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // Null and empty both take this branch and leave the old key in place; a whitespace-only
        // key passes and is stored.
        if (string.IsNullOrEmpty(EncryptionKey))
        {
            serviceResponse.SetError("Provided value was null.");
        }
        else
        {
            Subject.EncryptionKey = EncryptionKey;
            serviceResponse.SetContent("Host encryption key set.");
        }
    }
}
