/*
 * Loads the connection card for Settings.ActiveCG and submits a member's answers to it through
 * SermonNotesAPI.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using CalvaNo.Helpers;
using CalvaNo.Models;
using CalvaNo.Services.Interfaces;

namespace CalvaNo.Services
{
    public class CCardRepository : ICCardRepository
    {
        #region ICCardRepository implementation
        public async Task<Connect> GetAsync()
        {
            return await SermonNotesAPI.GetDataAsync<Connect>("/api/Connect/ConnectionCard?cg=" + Settings.ActiveCG);
        }

        public async Task UpdateAsync(Connect data)
        {
            // The submission is tagged with the current member's Settings.MG.
            var cEvents = new ConnectEvents() { MG = Settings.MG };
            // Only answerable items (CtrlType above 0) that are checked or have a non-empty Value
            // are sent. Each is sent as its ID plus EnteredText, or Value when EnteredText is
            // null.
            cEvents.ConnectEventsData = data.ConnectItems.Where(x => x.CtrlType > 0 && (x.BoolValue || (x.Value != null && x.Value.Length > 0))).Select(x => new ConnectEventItem() { ConnectCardID = x.ID, Value = x.EnteredText ?? x.Value }).ToList();
            await SermonNotesAPI.UpdateDataAsync<ConnectEvents>("/api/Connect/MemberConnectionCard", cEvents);
        }
        #endregion
    }
}
