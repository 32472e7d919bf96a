/*
 * Keeps a single code in a file under ProgramData and trades it for fresh Zoom tokens. Save writes
 * the code after an interactive login, TryRefreshTokenAsync reads it back and posts it to the
 * refresh service, and Logout deletes it. Every failure is swallowed and comes back as no result,
 * so callers only ever see null or a ServiceResponse.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Components.UI.VideoControls.AppDesktop.Zoom
{
    internal class ZoomTokenStore
    {
        private static readonly string CodeFile = Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), "selroto", "zoom.json");
        private const string REFRESH_URL = "https://api.cloud.example/zoom/refresh";
        
        /// <summary>
        /// The only serialized member, so both the file and the refresh request body are this
        /// object as JSON, with the value under the name code.
        /// </summary>
        [JsonPropertyName("code")]
        public string Code { get; set; }

        public static void Logout()
        {
            if (!File.Exists(CodeFile))
            {
                return;
            }

            File.Delete(CodeFile);
        }

        public static void Save(ServiceResponse serviceResponse)
        {
            try
            {
                var code = GenerateHash(serviceResponse);
                var store = new ZoomTokenStore{Code = code};
                var storeJson = JsonSerializer.Serialize(store);
                var folder = Path.GetDirectoryName(CodeFile);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                File.WriteAllText(CodeFile, storeJson);
            }
            catch {}
        }

        public static async Task<ServiceResponse> TryRefreshTokenAsync()
        {
            return TryRead(out var tokenStore) ? await RefreshTokensAsync(tokenStore) : null;
        }

        private static bool TryRead(out ZoomTokenStore tokenStore)
        {
            tokenStore = null;
            
            try
            {
                if (!File.Exists(CodeFile))
                {
                    return false;
                }

                var json = File.ReadAllText(CodeFile);
                tokenStore = JsonSerializer.Deserialize<ZoomTokenStore>(json);
            
                // JSON that deserializes to null, such as the literal null, counts as no stored
                // code.
                return tokenStore != null;
            }
            catch
            {
                return false;
            }
        }

        private static string GenerateHash(ServiceResponse serviceResponse)
        {
            // BitConverter gives uppercase pairs such as "AB-0F"; removing the dashes and
            // lowercasing gives "ab0f", so the 32 hash bytes become 64 characters. A null UserInfo
            // or Email leaves only "_" followed by the JWT as input.
            return BitConverter.ToString(SHA256.HashData(Encoding.UTF8.GetBytes($"{serviceResponse.UserInfo?.Email}_{serviceResponse.Jwt}"))).Replace("-", "").ToLowerInvariant();
        }

        private static async Task<ServiceResponse> RefreshTokensAsync(ZoomTokenStore tokenStore)
        {
            using var client = new HttpClient();
            var content = new StringContent(JsonSerializer.Serialize(tokenStore), Encoding.UTF8, "application/json");
            try
            {
                var res = await client.PostAsync(REFRESH_URL, content);
                // A non-success status throws here and, like network or JSON errors, becomes a
                // null result.
                res.EnsureSuccessStatusCode();
                var response = await res.Content.ReadAsStringAsync();

                return JsonSerializer.Deserialize<ServiceResponse>(response);
            }
            catch
            {
                return null;
            }
        }
    }
}
