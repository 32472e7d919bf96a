/*
 * Adds a POST-only endpoint that blanks the join encryption key on the connection view model. It
 * replies with a fixed confirmation rather than with any key value.
 */
using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Clears the join encryption key when called.
/// </summary>
[Post("join/clear_encryption_key")]
[DisplayName("Join Clear Encryption Key")]
[Description("Clears the join encryption key when called.")]
public sealed class JoinClearEncryptionKey(ConnectionViewModel subject) : BaseEndpoint<ConnectionViewModel>(subject, x => nameof(Subject.EncryptionKey)) 
{
    /// <summary>
    /// Returns true for this key-bound endpoint, the same as the set-key endpoint.
    /// </summary>
    public override bool HideValue => true;

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        // No input is read, so any call clears the key by setting it to an empty string, not to
        // null.
        Subject.EncryptionKey = string.Empty;
        serviceResponse.SetContent("Join encryption key cleared.");
    }
}
