/*
 * Clears the host view model's encryption key on POST by overwriting it with an empty string. It
 * takes no parameters, has no error branch, and replies with fixed text rather than the key.
 */
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host ClearEncryptionKey API endpoint. POST.
/// </summary>
[DisplayName("Host Clear Encryption Key")]
[Post("host/clear_encryption_key")]
[Description("Clears the host encryption key on POST.")]
public sealed class HostClearEncryptionKey : BaseEndpoint<HostViewModel>
{
    public HostClearEncryptionKey(HostViewModel subject) : base(subject, x => nameof(HostViewModel.EncryptionKey))
    {
    }

    public override bool HideValue => true;

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        Subject.EncryptionKey = string.Empty;
        serviceResponse.SetContent("Host encryption key cleared.");
    }
}
