/*
 * Holds the fixed fields shared by Connect and ConnectMember: address, children, phone, birthday
 * and occupation, each under a short JSON key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalvaNo.Models
{
    public class ConnectPredefined
    {
        public ConnectPredefined()
        {
            // Address and Children are created here, so derived types start with non-null values;
            // Phone, BirthDay and Occupation stay null until set.
            Address = new Address();
            Children = new List<Child>();
        }
        [JsonProperty(PropertyName = "address")]
        public Address Address { get; set; }

        [JsonProperty(PropertyName = "children")]
        public List<Child> Children  { get; set; }

        [JsonProperty(PropertyName = "phone")]
        public string Phone { get; set; }

        [JsonProperty(PropertyName = "bDay")]
        public string BirthDay { get; set; }

        [JsonProperty(PropertyName = "job")]
        public string Occupation { get; set; }
    }
}
