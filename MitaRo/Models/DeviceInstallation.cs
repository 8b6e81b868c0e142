/*
 * The body sent to the registration server: JsonProperty gives camelCase keys, and Tags starts as
 * an empty list, so it serializes as [] rather than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MitaRo.Models
{
    public class DeviceInstallation
    {
        [JsonProperty("installationId")]
        public string InstallationId { get; set; }

        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("pushChannel")]
        public string PushChannel { get; set; }

        [JsonProperty("tags")]
        public List<string> Tags { get; set; } = new List<string>();
    }
}
