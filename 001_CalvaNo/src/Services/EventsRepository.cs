/*
 * Loads the event list and event details from the schedule API and posts attendance updates. When
 * offline, GetMenuAsync returns an EventsMenu whose MenuItems are never assigned.
 * GetEventDetailsAsync fills the details' display flags and status strings from the counts the
 * server returns.
 */
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;
using CalvaNo.Helpers;
using System;
using System.Threading.Tasks;
using Plugin.Connectivity;

namespace CalvaNo.Services
{
    public class EventsRepository : IEventsRepository
    {
        public async Task<EventDetails> GetEventDetailsAsync(EventsMenuItem mi)
        {
            EventDetails eDetails = await SermonNotesAPI.GetDataAsync<EventDetails>("/api/Schedule/EventDetails?id=" + mi.ID.ToString() + "&cg=" + Settings.ActiveCG + "&mg=" + Settings.MG);

            eDetails.HasEventImgURL = (eDetails.EventImgURL.Length > 0);
            eDetails.TrackAttendees = (eDetails.MaxAttendees > 0);
            // With MaxAttendees 50 and TotalAttendees 12 the status reads "Attendees: 12/50"; a
            // max of zero leaves AttendeeStatus unset.
            if (eDetails.TrackAttendees)
                eDetails.AttendeeStatus = string.Format("Attendees: {0}/{1}", eDetails.TotalAttendees, eDetails.MaxAttendees);

            eDetails.TrackVolunteers = (eDetails.VolunteersNeeded > 0);
            if (eDetails.TrackVolunteers)
                eDetails.VolunteerStatus = string.Format("Volunteers: {0}/{1}", eDetails.TotalVolunteers, eDetails.VolunteersNeeded);

            eDetails.HasCost = (eDetails.Cost > 0);
            // CostStatus is formatted even when Cost is zero, using the current culture's currency
            // format; HasCost decides whether it is shown.
            eDetails.CostStatus = string.Format("Cost Per Attendee: {0:C}", eDetails.Cost);

            return eDetails;
        }

        public async Task<EventsMenu> GetMenuAsync()
        {
            EventsMenu eventsMenu = new EventsMenu();
            if (CrossConnectivity.Current.IsConnected)
                eventsMenu.MenuItems = await SermonNotesAPI.GetListAsync<EventsMenuItem>("/api/Schedule/MemberEvents?mg=" + Settings.MG);

            return eventsMenu;
        }

        public async Task<long> UpdateAttendanceAsync(object data)
        {
            return await SermonNotesAPI.UpdateDataReturnTypeAsync<long>("/api/Schedule/AttendEvent", data);
        }
    }
}
