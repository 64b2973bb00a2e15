/*
 * Holds a child's first name, last name and birthday, serialized with Newtonsoft.Json under the
 * short keys fNm, lNm and bDay.
 */
using Newtonsoft.Json;

namespace CalvaNo.Models
{
    public class Child
    {
        #region Properties
        [JsonProperty(PropertyName = "fNm")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "lNm")]
        public string LastName { get; set; }

        /// <summary>
        /// Birthday is a string, so no date format is checked here.
        /// </summary>
        [JsonProperty(PropertyName = "bDay")]
        public string Birthday { get; set; }
        #endregion
    }
}
