/*
 * Base for calls to the licensing web service, where T is the concrete request class itself and Q
 * supplies its form fields. PostAsync posts Q's parameters to the live or test server, at the
 * endpoint named by T's FunctionAttribute. It reports failures as LicenseException messages
 * through LicensingCommunicationServer.Send before throwing. Otherwise it deserializes the JSON
 * body into T and calls its OnSerializationComplete hook. A response counts as failed when its
 * HTTP status is unsuccessful or its returncode is a nonzero hex value.
 */
using Framework.Licensing.Attributes;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.LicensingApi;
public abstract class RequestObject<T, Q> : Data.LicenseObject where T : RequestObject<T, Q> where Q : RequestParameters {
    private const string LICENSE_URL = "https://license.vendor.example/";
    private const string TEST_LICENSE_URL = "https://license-test.vendor.example/";
    [JsonPropertyName("returnmessage")]
    public ReturnMessage? ReturnMessage { get; init; }

    private static readonly JsonSerializerOptions _jsonOptions = new() {
        PropertyNameCaseInsensitive = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    protected virtual void OnSerializationComplete() { }

    public static async Task<T> PostAsync(Q options, bool useTestServers) {
        // Read from the concrete type T, so a subclass without a Function attribute fails before
        // any network call.
        var attribute = typeof(T).GetCustomAttribute<FunctionAttribute>();

        if (attribute == null) {
            throw new Exception("FunctionAttribute is required for RequestObject.");
        }

        var server = useTestServers ? TEST_LICENSE_URL : LICENSE_URL;
        // The function name plus .php is appended to the chosen base, so doGetTicketInformation2
        // becomes doGetTicketInformation2.php.
        var uri = new Uri(server + attribute.Value + ".php");

        var http = new HttpClient();
        http.Timeout = TimeSpan.FromMinutes(5);

        HttpResponseMessage? response = null;

        //if the options does not supply a get parameter required
        //by default, the default is supplied via this library.

        var content = new FormUrlEncodedContent(options?.GetParameters());

        try {
            response = await http.PostAsync(uri, content);
        } catch (Exception e) {
            if (e is TimeoutException) {
                LicensingCommunicationServer.Send(new Data.LicenseException() {
                    Message = $"Request to {attribute.Value} timed out. {e}"
                });
            } else {
                LicensingCommunicationServer.Send(new Data.LicenseException() {
                    Message = $"Request failed to {attribute.Value} with {e}."
                });
            }
            // Rethrowing keeps the original exception and stack after the failure has been
            // reported.
            throw;
        }

        if (response == null) {
            var ex = new Data.LicenseException() {
                Message = $"Request to the TELDEVEL server returned null. URL = {uri} HTTPContent = {await content.ReadAsStringAsync()}"
            };
            LicensingCommunicationServer.Send(ex);
            throw new Exception("Request to the TELDEVEL server returned null.");
        }

        var text = await response.Content.ReadAsStringAsync();
        var ec = ParseTeldevelErrorCode(text);

        // An empty code (no returncode field) or one parsing to zero counts as success; 0x0 passes
        // and 0x1806001f fails, since base-16 Convert.ToInt32 accepts the 0x prefix.
        if (!response.IsSuccessStatusCode || !(string.IsNullOrEmpty(ec) || Convert.ToInt32(ec, 16) == 0)) {
            if (typeof(T) == typeof(AutoUpdateFileRequest) && ec.Equals("0x1806001f")) {
                throw new Exception("No updates available.");
            }

            var e = await HandleResponseErrorsAsync(response, text);

            LicensingCommunicationServer.Send(new Data.LicenseException() {
                Message = $"Request failed to {attribute.Value} with {e}."
            });

            throw e;
        }

        // Property names must match the JsonPropertyName spelling exactly because case-insensitive
        // matching is off.
        var obj = JsonSerializer.Deserialize<T>(text, _jsonOptions)!;

        obj.OnSerializationComplete();

        return obj;
    }

    /// <summary>
    /// return string starts with 0x
    /// </summary>
    private static string ParseTeldevelErrorCode(string text) {
        // The lookbehind needs the quoted returncode key, optional whitespace and an opening
        // quote, so only the hex value is captured: "returncode": "0x0" yields 0x0.
        var regex = new Regex(@"(?<=\""returncode\"":\s*\"")0[xX][0-9a-fA-F]+");
        var match = regex.Match(text);

        if (!match.Success) {
            return string.Empty;
        }

        return match.Value;
    }

    private static async Task<Exception> HandleResponseErrorsAsync(HttpResponseMessage response, string? contentArg = null) {
        var content = string.IsNullOrEmpty(contentArg) ? await response.Content.ReadAsStringAsync() : contentArg;

        // A bad request whose body mentions the location restriction, in any letter case, becomes
        // a geofence exception; other failures carry the status and body.
        if (response.StatusCode == HttpStatusCode.BadRequest && content.ToLowerInvariant().Contains("location is not allowed")) {
            return new Exception("license.vendor.example returned geofence error.");
        }

        return new Exception($"Response returned {response.StatusCode}: {content}");
    }
}
