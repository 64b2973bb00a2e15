/*
 * Admin-side access to announcements through SermonNotesAPI: delete one, fetch one, list all of
 * them for a grouped menu, and save. Every URL carries Settings.ActiveCG. The menu list is
 * requested only when CrossConnectivity reports a connection; otherwise an empty collection is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;

using Plugin.Connectivity;

namespace CalvaNo.Services
{
    public class AnnouncementsAdminRepository : IAnnouncementsAdminRepository
    {
        #region IAnnouncementsAdminRepository implementation
        public async Task DeleteAsync(String id, String imgNm)
        {
            // Settings.HasAnnouncementComments is sent with the id. The imgNm parameter is added
            // only when the name is non-empty, and a null imgNm throws when its Length is read.
            String url = "/api/Announcements/Announcement?cg=" + Settings.ActiveCG + "&id=" + id + "&hasComments=" + Settings.HasAnnouncementComments;
            if (imgNm.Length > 0)
                url += "&imgNm=" + imgNm;
            await SermonNotesAPI.DeleteAsync(url);
        }

        public async Task<Announcement> GetAsync(String id)
        {
            return await SermonNotesAPI.GetDataAsync<Announcement>("/api/Announcements/Announcement?cg=" + Settings.ActiveCG + "&id=" + id);
        }

        public async Task<ObservableRangeCollection<Grouping<Int32, AnnouncementsMenuItem>>> GetMenuAsync()
        {
            var mi = new ObservableRangeCollection<Grouping<Int32, AnnouncementsMenuItem>>();

            if (CrossConnectivity.Current.IsConnected)
            {
                var mItems = await SermonNotesAPI.GetListAsync<AnnouncementsMenuItem>("/api/Announcements/Announcements?cg=" + Settings.ActiveCG);
                // Items that share a PublishCode form one Grouping keyed by that code. Groups keep
                // the order in which each code first appears.
                var items = mItems.GroupBy(x => x.PublishCode).Select(g => new Grouping<Int32, AnnouncementsMenuItem>(g.Key, g)).ToList();

                mi.AddRange(items, System.Collections.Specialized.NotifyCollectionChangedAction.Add);
            }
            return mi;
        }

        public async Task<String> UpdateAsync(Announcement data)
        {
            // HasNotif is derived here so it always agrees with Notif: it is true only for a
            // non-null, non-empty string.
            data.HasNotif = data.Notif != null && data.Notif.Length > 0;

            return await SermonNotesAPI.UpdateDataReturnTypeAsync<Announcement, String>("/api/Announcements/Announcement", data);
        }
        #endregion
    }
}
