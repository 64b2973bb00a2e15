/*
 * Supplies the prayer-request screens with data from SermonNotesAPI, with most requests scoped to
 * Settings.ActiveCG. The get methods also fill display-only fields on what the server returns,
 * such as combined text and whether the current user may edit or delete. The user is matched
 * through Settings.MG.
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
    public class PrayersRepository : IPrayersRepository
    {
        public async Task<string> AddPrayerRequestAsync(Prayer data)
        {
            return await SermonNotesAPI.UpdateDataReturnTypeAsync<Prayer,string>("/api/PrayerRequests/NewPrayerRequest", data);
        }
        public async Task DeleteCommentAsync(string id)
        {
            await SermonNotesAPI.DeleteAsync("/api/PrayerRequests/Comment?cg=" + Settings.ActiveCG +"&id=" + id);
        }
        public async Task DeletePrayerRequestAsync(string id)
        {
            await SermonNotesAPI.DeleteAsync("/api/PrayerRequests/PrayerRequest?cg=" + Settings.ActiveCG + "&mg=" + Settings.MG + "&id="+id);
        }
        /// <summary>
        /// Returns an empty collection without calling the server when CrossConnectivity reports no
        /// connection, so an empty menu can mean offline or no items.
        /// </summary>
        public async Task<ObservableRangeCollection<PrayersMenuItem>> GetMenuAsync()
        {
            var mi = new ObservableRangeCollection<PrayersMenuItem>();
            if (CrossConnectivity.Current.IsConnected)
            {
                var p = await SermonNotesAPI.GetListAsync<PrayersMenuItem>("/api/PrayerRequests/Member?cg=" + Settings.ActiveCG);
                mi.AddRange(p);
            }
            return mi;
        }
        /// <summary>
        /// Each comment gets ByAndComment as "By: Comment", so By "A" and Comment "hi" give "A:
        /// hi". CanEdit is true only when the comment's MG equals the user's.
        /// </summary>
        public async Task<ObservableRangeCollection<PrayerCommentDisplay>> GetCommentsAsync(string id)
        {
            var comments = await SermonNotesAPI.GetListAsync<PrayerCommentDisplay>("/api/PrayerRequests/Comments?cg=" + Settings.ActiveCG +"&id=" + id);
            for (var i = 0; i < comments.Count; i++)
            {
                comments[i].ByAndComment = comments[i].By + ": " + comments[i].Comment;
                comments[i].CanEdit = comments[i].MG == Settings.MG;
            }
            var pc = new ObservableRangeCollection<PrayerCommentDisplay>();
            pc.AddRange(comments);
            return pc;
        }
        public async Task<PrayerDisplay> GetPrayerRequestAsync(string id)
        {
            var s = await SermonNotesAPI.GetDataAsync<PrayerDisplay>("/api/PrayerRequests/PrayerRequest?cg=" + Settings.ActiveCG + "&id=" + id);
            // The staff-edit wording is used only when EditedDesciption is non-empty. The date is
            // written as two-digit month, two-digit day and four-digit year.
            if (s.EditedDesciption != null && s.EditedDesciption.Length > 0)
            {
                s.ByDesc = String.Format("Submitted by {0} on {1} and edited by church staff", s.By, s.DateRequested.ToString("MM/dd/yyyy"));
            }
            else
                s.ByDesc = String.Format("Submitted by {0} on {1}", s.By, s.DateRequested.ToString("MM/dd/yyyy"));

            s.CanDeletePrayer = s.MG == Settings.MG;

            return s;
        }
        /// <summary>
        /// Posts the same Prayer type as AddPrayerRequestAsync but to a different endpoint; both
        /// return the server's string reply.
        /// </summary>
        public async Task<string> SubmitPrayerRequestAsync(Prayer data)
        {
            return await SermonNotesAPI.UpdateDataReturnTypeAsync<Prayer, string>("/api/PrayerRequests/PrayerRequest", data);
        }
        public async Task<string> UpdateCommentAsync(PrayerComment data)
        {
            return await SermonNotesAPI.UpdateDataReturnTypeAsync<PrayerComment,string>("/api/PrayerRequests/Comment", data);

        }
    }
}
