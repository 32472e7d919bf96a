/*
 * Exposes the bridge's auto-start mode for GET and POST over a shared BridgeSettings instance. A
 * posted value that parses as an unsigned integer from 0 to 3 is cast to AutoStartMode and stored.
 * Any other value returns the current mode with an error.
 */
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Service.Data;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Global;

/// <summary>
/// Auto Start API endpoint. GET and POST.
/// </summary>
[Get("auto_start")]
[Post("auto_start")]
[DisplayName("Auto Start")]
[Description(@"Get or set whether to start join or host on service start-up. 
            Will always return the current auto start value.
            The service must be restarted to reflect this change.")]
public sealed class GlobalAutoStart : BaseEndpoint<BridgeSettings>
{
    /// <summary>
    /// The lambda given to the base ignores its argument and always yields the string
    /// "AutoStartMode".
    /// </summary>
    public GlobalAutoStart(BridgeSettings subject) : base(subject, x => nameof(BridgeSettings.AutoStartMode))
    {
    }

    [DisplayName("Auto Start Mode")]
    [Parameter("value", false, "0", "0, 1, 2 or 3 where 0 = None, 1 = Host, 2 = Join, 3 = Local")]
    [Description("When provided on a POST request, the Bridge Service auto start mode will be set.")]
    public string AutoStartMode { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        var itemFound = !string.IsNullOrEmpty(AutoStartMode);
        var itemValid = uint.TryParse(AutoStartMode, out var newItem);
        // Example: "2" parses and passes, so the mode becomes (AutoStartMode)2. "4" parses but
        // fails the range test, and "-1" fails parsing, so both take the error branch.
        if (itemFound && itemValid && newItem is >= 0 and <= 3)
        {
            Subject.AutoStartMode = (AutoStartMode)newItem;
            serviceResponse.SetContent(Subject.AutoStartMode);
        }
        else
        {
            // The error reply carries the current mode cast to a number, while the success reply
            // passes the enum value itself.
            serviceResponse.SetContentAndError((uint)Subject.AutoStartMode ,$"'{AutoStartMode}' must be in the rage of 0-3 where 0 = None, 1 = Host, 2 = Join, and 3 = Local");

        }
    }
}
