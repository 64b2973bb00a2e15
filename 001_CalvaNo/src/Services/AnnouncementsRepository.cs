/*
 * Member-facing announcement access: fetches a single announcement, or the published announcement
 * list for Settings.ActiveCG, from SermonNotesAPI.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;

using Plugin.Connectivity;

namespace CalvaNo.Services
{
    public class AnnouncementsRepository : IAnnouncementsRepository
    {
        #region IAnnouncementsRepository implementation
        public async Task<Announcement> GetAsync(String id)
        {
            return await SermonNotesAPI.GetDataAsync<Announcement>("/api/Announcements/Announcement?cg=" + Settings.ActiveCG + "&id=" + id);
        }

        public async Task<ObservableRangeCollection<AnnouncementsMenuItem>> GetMenuAsync()
        {
            var mi = new ObservableRangeCollection<AnnouncementsMenuItem>();

            // Without a connection no request is made, and the caller gets an empty, ungrouped
            // collection instead of an error.
            if (CrossConnectivity.Current.IsConnected)
            {
                var items = await SermonNotesAPI.GetListAsync<AnnouncementsMenuItem>("/api/Announcements/Published?cg=" + Settings.ActiveCG);

                mi.AddRange(items, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
            }
            return mi;
        }
        #endregion
    }
}
