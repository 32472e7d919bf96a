using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Get or set the join HX quality setting. Will always return the current join HX quality setting value.
/// </summary>
[Get("join/hx_quality")]
[Post("join/hx_quality")]
[DisplayName("Join HX Quality")]
[Description("Get or set the join HX quality setting. Will always return the current join HX quality setting value.")]
public sealed class JoinHXQuality(BridgeSettings subject) : BaseEndpoint<ConnectionModel>(subject.JoinModel, x => nameof(Subject.Quality))
{
    /// <summary>
    /// When provided on a POST request with a valid quality value (10-400), the join HX quality setting will be set.
    /// </summary>
    [DisplayName("HX Quality")]
    [Parameter("value", false, "100", "A value between 10 and 400 with 10 being the lowest quality.")]
    [Description("When provided on a POST request, the join HX quality setting will be set.")]
    public string? HXQuality { get; set; }

    /// <summary>
    /// Binds to the join model taken from the settings.
    /// </summary>
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        var received = !string.IsNullOrEmpty(HXQuality);
        var parsed = uint.TryParse(HXQuality, out var state);
        // The range is inclusive on both ends, so 10 and 400 are accepted while 9 and 401 are
        // rejected.
        if (received && parsed && state is >= 10 and <= 400)
        {
            Subject.Quality = state;
            serviceResponse.SetContent(Subject.Quality);
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.Quality, $"'{HXQuality}' must be in the range of 10-400.");
        }
    }
}
