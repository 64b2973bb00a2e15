/*
 * Describes a connect card: an id and its list of items, plus the address, children, phone,
 * birthday and occupation fields inherited from ConnectPredefined.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalvaNo.Models
{
    public class Connect : ConnectPredefined
    {

        public Connect()
        {
            // The base constructor has already run and created Address and Children; this adds an
            // empty item list.
            ConnectItems = new List<ConnectItem>();
        }

        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "cData")]
        public List<ConnectItem> ConnectItems { get; set; }


    }
}
