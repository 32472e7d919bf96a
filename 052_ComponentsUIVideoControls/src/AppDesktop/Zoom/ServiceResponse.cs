using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Components.UI.VideoControls.AppDesktop.Zoom
{
    /// <summary>
    /// What the Zoom sign-in service answers (JSON): the user, the tokens and the user's meetings.
    /// The same JSON comes in the "data" query value of the local login callback and from the
    /// token refresh.
    /// </summary>
    public sealed class ServiceResponse
    {
        [JsonPropertyName("jwt")]
        public string Jwt { get; set; }

        [JsonPropertyName("zak")]
        public string Zak { get; set; }

        [JsonPropertyName("user_info")]
        public UserInfo UserInfo { get; set; }

        [JsonPropertyName("meetings_info")]
        public MeetingsInfo MeetingsInfo { get; set; }

        /// <summary>
        /// False, with a null response, when the text is not such JSON.
        /// </summary>
        public static bool TryDeserialize(string json, out ServiceResponse response)
        {
            response = null;
            try
            {
                response = JsonSerializer.Deserialize<ServiceResponse>(json);
            }
            catch (JsonException)
            {
                return false;
            }
            return response != null;
        }
    }

    public sealed class UserInfo
    {
        [JsonPropertyName("email")]
        public string Email { get; set; }
    }

    public sealed class MeetingsInfo
    {
        [JsonPropertyName("meetings")]
        public List<Meeting> Meetings { get; set; } = new List<Meeting>();
    }

    /// <summary>
    /// One of the user's scheduled meetings.
    /// </summary>
    public sealed class Meeting
    {
        [JsonPropertyName("meeting_id")]
        public ulong MeetingId { get; set; }

        [JsonPropertyName("meeting_url")]
        public string MeetingUrl { get; set; }
    }
}
