/*
 * Base for every request and response type. The derived type T names the remote function through
 * its Function attribute. The static PostAsync serializes the parameters Q to JSON, posts them
 * over HTTPS with an embedded client certificate, and deserializes the reply into a new T. Code,
 * Text and Error hold the status block of that reply, and derived types add their own result
 * property. Every failure is reported to LicensingCommunicationServer and then thrown, so callers
 * see an exception on each non-success path.
 */
using Framework.Licensing.Data;
using Framework.Licensing.Attributes;
using System;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Net;

namespace Framework.Licensing.TELDEVEL.MarketingAPI;

public abstract class RequestObject<T, Q> where T : RequestObject<T, Q> where Q : RequestParameters
{
    [JsonPropertyName("Code")]
    public int Code { get; init; }

    [JsonPropertyName("Text")]
    public string Text { get; init; }

    /// <summary>
    /// Null when the reply carries no error list.
    /// </summary>
    [JsonPropertyName("Error")]
    public List<Error>? Error { get; init; }

    private const string VIZ_URL = "https://api.selroto.com/";
    private const string TEST_VIZ_URL = "https://api-test.selroto.com/";

    /// <summary>
    /// Shared by all calls. Property names are case-sensitive, and null properties are skipped when
    /// writing, so unset parameters are left out of the request JSON.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonOptions = new()
    {
        PropertyNameCaseInsensitive = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    #region Public Methods

    /// <summary>
    /// Returns null rather than a T when a successful reply has an empty body, so callers must
    /// check for null. A null options value sends an empty body, not JSON null.
    /// </summary>
    public static async Task<T> PostAsync(Q? options, bool useTestServers)
    {
        // The attribute is read from T, not Q, so a concrete request class without Function throws
        // here before any network work.
        FunctionAttribute function = typeof(T).GetCustomAttribute<FunctionAttribute>() ?? throw new Exception("FunctionAttribute is required on all RequestResult classes.");
        string json = string.Empty;
        if (options is not null)
            json = JsonSerializer.Serialize(options, _jsonOptions);

        // start new request command.
        string vizUrl = useTestServers ? TEST_VIZ_URL : VIZ_URL;
        // The base address ends in a slash, so the function name becomes the final path segment
        // with no separator added.
        Uri uri = new(vizUrl + function.Value);

        HttpClientHandler handler = new();
        // A fresh certificate is loaded for each call and disposed in the finally block once the
        // post completes or fails.
        var cert = GetCetFromResource();

        if (cert == null)
            throw new Exception("Failed to read client certificate!");

        handler.ClientCertificates.Add(cert);
        // When the five-minute limit elapses, HttpClient throws a TaskCanceledException, typically
        // with a TimeoutException inside it, and the catch below checks for that inner exception.
        HttpClient httpClient = new(handler)
        {
            Timeout = TimeSpan.FromMinutes(5)
        };

        // The subscription key header also switches with useTestServers, so each key stays paired
        // with its host.
        httpClient.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", useTestServers ? "<test-subscription-key>" : "<subscription-key>");
        StringContent requestBody = new(json, Encoding.UTF8, "application/json");

        HttpResponseMessage? response = null;
        try
        {
            response = await httpClient.PostAsync(uri, requestBody);
        }
        catch (Exception ex)
        {
            // Timeouts and other failures get different log messages, but both are reported before
            // the exception is rethrown.
            if (ex is TimeoutException || ex.InnerException is TimeoutException)
                LicensingCommunicationServer.Send(new LicenseException() { Message = $"Request to {function.Value} timed out. {ex}" });
            else
                LicensingCommunicationServer.Send(new LicenseException() { Message = $"Request failed to {function.Value} with {ex}." });
            // A bare throw keeps the original exception and its stack trace.
            throw;
        }
        finally
        {
            cert.Dispose();
        }

        // A 301 Moved reply is treated like a success, and its body is parsed as T.
        if (response is not null && (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.Moved))
        {
            var responseString = await response.Content.ReadAsStringAsync();
            // An empty body yields null instead of a deserialization error.
            if (!string.IsNullOrEmpty(responseString))
                return JsonSerializer.Deserialize<T>(responseString, _jsonOptions);
            else
                return null;
        }

        //means we received a error from teldevel
        else if (response != null)
        {
            // The same exception is logged and then thrown, so the log message matches what
            // callers catch.
            Exception errorResponse = await HandleResponseErrorsAsync(response);
            LicensingCommunicationServer.Send(new LicenseException() { Message = $"Request failed to {function.Value} with {errorResponse}." });
            throw errorResponse;
        }
        else
        {
            // Logs the target URI and the serialized request body for diagnosis.
            LicensingCommunicationServer.Send(new LicenseException() { Message = string.Format("Request to the BIM server returned null. URL = {0} HTTPContent = {1}", uri, await requestBody.ReadAsStringAsync()) });
            throw new Exception("Request to the BIM server returned null.");
        }
    }

    #endregion

    #region Private Methods

    private static X509Certificate2 GetCetFromResource()
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        // Single throws unless exactly one manifest resource name ends with certificate.pfx, so
        // adding a second such resource breaks every request.
        string name = assembly.GetManifestResourceNames().Single(str => str.EndsWith("certificate.pfx"));

        using Stream? stream = assembly.GetManifestResourceStream(name);
        using BinaryReader reader = new(stream!);
        // Reads the whole resource into memory and opens it as a password-protected PKCS#12
        // certificate. The using declarations dispose the stream and the reader on return.
        return new(reader.ReadBytes((int)stream!.Length), "<certificate-password>");
    }

    private static async Task<Exception> HandleResponseErrorsAsync(HttpResponseMessage response)
    {
        string responseBody = await response.Content.ReadAsStringAsync();

        // Only a 400 reply whose body contains "location is not allowed", in any letter case, maps
        // to the geofence message.
        if (response.StatusCode == HttpStatusCode.BadRequest && responseBody.ToLowerInvariant().Contains("location is not allowed"))
            return new($"{VIZ_URL} returned geofence error.");

        // Any other error keeps the status code and the raw body in the message.
        return new($"Response returned {response.StatusCode}: {responseBody}");
    }

    #endregion
}
