/*
 * Groups connect card values under a member's MG; each ConnectEventItem pairs a connect card ID
 * with one string value.
 */
using System.Collections.Generic;

namespace CalvaNo.Models
{
    public class ConnectEvents
    {

        public ConnectEvents()
        {
            // Starts empty so items can be added at once.
            ConnectEventsData = new List<ConnectEventItem>();
        }

        public string MG { get; set; }

        public List<ConnectEventItem> ConnectEventsData { get; set; }

    }

    public class ConnectEventItem
    {
        public string ConnectCardID { get; set; }
        public string Value { get; set; }
    }

}
