namespace CalvaNo.Models
{
    /// <summary>
    /// Parameters carried by a notification; Id starts as an empty string rather than null.
    /// </summary>
    public class NotificationParams
    {
        public NotificationParams()
        {
        }

        /// <summary>
        /// notification type
        /// </summary>
        public byte NotifyType { get; set; }

        /// <summary>
        /// id to get
        /// </summary>
        public string Id { get; set; } = "";
    }
}
