/*
 * Describes a postal address as five strings that Newtonsoft.Json reads and writes under the short
 * keys adr1, adr2, city, st and zip; nothing checks their content.
 */
using Newtonsoft.Json;

namespace CalvaNo.Models
{
    public class Address
    {
        [JsonProperty(PropertyName = "adr1")]
        public string Adr1 { get; set; }

        [JsonProperty(PropertyName = "adr2")]
        public string Adr2 { get; set; }

        [JsonProperty(PropertyName = "city")]
        public string City { get; set; }

        [JsonProperty(PropertyName = "st")]
        public string St { get; set; }

        [JsonProperty(PropertyName = "zip")]
        public string Zip { get; set; }
    }
}
