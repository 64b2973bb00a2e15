/*
 * Describes one item on a connect card, serialized with short JSON keys; an item points to its
 * parent by ParentID and carries control, question and data type codes, an indent level, and both
 * a bool and a string value.
 */
using Newtonsoft.Json;

namespace CalvaNo.Models
{
    public class ConnectItem
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "pid")]
        public string ParentID { get; set; }

        /// <summary>
        /// Text and EnteredText have no JsonProperty attribute, so Newtonsoft.Json uses their own
        /// property names as keys.
        /// </summary>
        public string Text { get; set; }

        [JsonProperty(PropertyName = "cType")]
        public byte CtrlType { get; set; }
         
        /// <summary>
        /// QuestionType and ChildCtrlType are nullable and may be absent, while CtrlType and
        /// DataType default to 0.
        /// </summary>
        [JsonProperty(PropertyName = "qType")]
        public byte? QuestionType { get; set; }

        [JsonProperty(PropertyName = "childType")]
        public byte? ChildCtrlType { get; set; }

        [JsonProperty(PropertyName = "iL")]
        public byte IndentLevel { get; set; }

        [JsonProperty(PropertyName = "hasTB")]
        public bool HasTextBox { get; set; }

        [JsonProperty(PropertyName = "dataType")]
        public byte DataType { get; set; }

        [JsonProperty(PropertyName = "bValue")]
        public bool BoolValue { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        public string EnteredText { get; set; }
    }
}
