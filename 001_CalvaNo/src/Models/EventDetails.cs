/*
 * Extends an events menu entry with full event details: description, location, image, all-day
 * flag, attendee, volunteer and cost tracking, organizer details, and a participant id.
 */
namespace CalvaNo.Models
{
    public class EventDetails : EventsMenuItem
    {
        public string Description { get; set; }
        public string Location { get; set; }
        public string EventImgURL { get; set; }
        public bool IsAllDay { get; set; }
        public bool TrackAttendees { get; set; }
        /// <summary>
        /// Attendee counts are ints while the volunteer counts are shorts; AttendeesCnt and
        /// VolunteersCnt are separate strings beside these numbers.
        /// </summary>
        public int MaxAttendees { get; set; }
        public int TotalAttendees { get; set; }
        public string AttendeeStatus { get; set; }
        public bool TrackVolunteers { get; set; }
        public short VolunteersNeeded { get; set; }
        public short TotalVolunteers { get; set; }
        public string VolunteerStatus { get; set; }
        public bool HasCost { get; set; }
        public decimal Cost { get; set; }
        public string CostStatus { get; set; }
        /// <summary>
        /// A stored flag, not worked out from EventImgURL, so the two can disagree if only one is
        /// set.
        /// </summary>
        public bool HasEventImgURL { get; set; }
        public string Organizer { get; set; }
        public string OrganizerEmail { get; set; }
        public string OrganizerImgURL { get; set; }
        public long ScheduledEventParticipantID { get; set; }
        public string AttendeesCnt { get; set; }
        public string VolunteersCnt { get; set; }
    }
}
