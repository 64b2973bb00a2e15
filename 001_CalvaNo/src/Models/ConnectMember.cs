/*
 * Holds a member's filled-in connect card for a church: document id, document type, church and
 * member GUIDs, and the answered item values, plus the inherited predefined fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalvaNo.Models
{
    public class ConnectMember : ConnectPredefined
    {
        public ConnectMember()
        {
            // The base constructor runs first and creates Address and Children; this adds an empty
            // answer list.
            ConnectItemData = new List<ConnectItemData>();
        }

        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "dType")]
        public int DocType { get; set; }

        ///<summary>
        /// Church GUID
        /// </summary>
        [JsonProperty(PropertyName = "cg")]
        public string CG { get; set; }

        /// <summary>
        /// Member GUID
        /// </summary>
        [JsonProperty(PropertyName = "mg")]
        public string MG { get; set; }

        [JsonProperty(PropertyName = "cData")]
        public List<ConnectItemData> ConnectItemData { get; set; }

    }
}
