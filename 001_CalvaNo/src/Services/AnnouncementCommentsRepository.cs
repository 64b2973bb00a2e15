/*
 * Wraps the announcement comment endpoints of SermonNotesAPI, adding Settings.ActiveCG to every
 * request and preparing fetched comments for display.
 */
using System;
using System.Threading.Tasks;

using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;

namespace CalvaNo.Services
{
    public class AnnouncementCommentsRepository : IAnnouncementCommentsRepository
    {
        #region IAnnouncementCommentsRepository implementation
        public async Task DeleteAsync(String id)
        {
            await SermonNotesAPI.DeleteAsync("/api/Announcements/Comment?cg=" + Settings.ActiveCG + "&id=" + id);
        }

        public async Task<ObservableRangeCollection<AnnouncementCommentDisplay>> GetAllAsync(String id)
        {
            var items = await SermonNotesAPI.GetListAsync<AnnouncementCommentDisplay>("/api/Announcements/Comments?cg=" + Settings.ActiveCG + "&id=" + id);

            for (Int32 i = 0, l = items.Count; i < l; ++i)
            {
                // Builds the combined display text, e.g. By "Ann" and Comment "Hi" give "Ann: Hi".
                items[i].ByAndComment = items[i].By + ": " + items[i].Comment;
                // Edit and delete rights share one flag, which is true only when the comment's MG
                // equals the current Settings.MG.
                var canEdit = items[i].MG == Settings.MG;
                items[i].CanDelete = canEdit;
                items[i].CanEdit = canEdit;
            }

            return new ObservableRangeCollection<AnnouncementCommentDisplay>(items);
        }

        /// <summary>
        /// Returns the string the API sends back for the saved comment.
        /// </summary>
        public async Task<string> UpdateAsync(AnnouncementComment data)
        {
            return await SermonNotesAPI.UpdateDataReturnTypeAsync<AnnouncementComment, String>("/api/Announcements/Comment", data);
        }
        #endregion
    }
}
