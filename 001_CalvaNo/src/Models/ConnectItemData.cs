/*
 * Holds one answered connect item: its id with a bool value and a string value, under the same
 * JSON keys as ConnectItem.
 */
using Newtonsoft.Json;

namespace CalvaNo.Models
{
    public class ConnectItemData
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "bValue")]
        public bool BoolValue { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }
}
