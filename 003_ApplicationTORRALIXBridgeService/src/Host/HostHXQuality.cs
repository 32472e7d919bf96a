/*
 * Gets or sets the HX quality number on the HostModel inside BridgeSettings. The posted text is
 * parsed as an unsigned integer and stored only when it lies between 10 and 400 inclusive. The
 * stored value is returned as content either way, with an error added when the input was rejected.
 */
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host HX Quality API endpoint. GET and POST.
/// </summary>
[Get("host/hx_quality")]
[Post("host/hx_quality")]
[DisplayName("Host HX Quality")]
[Description("Get or set the host HX quality setting. Will always return the current host HX quality setting value.")]
public sealed class HostHXQuality : BaseEndpoint<HostModel>
{
    public HostHXQuality(BridgeSettings subject) : base(subject.HostModel, x => nameof(HostModel.Quality))
    {
    }

    [DisplayName("HX Quality")]
    [Parameter("value", false, "100", "A value between 10 and 400 with 10 being the lowest quality.")]
    [Description("When provided on a POST request, the host HX quality setting will be set.")]
    public string HXQuality { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        var qualityFound = !string.IsNullOrEmpty(HXQuality);
        var qualityValid = uint.TryParse(HXQuality, out var newQuality);
        // Example: "100" and "400" are accepted. "5" parses but is below 10, and "-20" fails
        // parsing, so both leave Quality unchanged.
        if (qualityFound && qualityValid && newQuality is >= 10 and <= 400)
        {
            Subject.Quality = newQuality;
            serviceResponse.SetContent(Subject.Quality);
        }
        else
        {
            serviceResponse.SetContentAndError(Subject.Quality, $"'{HXQuality}' must be in the range of 10-400.");
        }
    }
}
