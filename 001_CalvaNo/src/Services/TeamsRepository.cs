/*
 * Fetches team data from the web API: a menu of teams for Settings.MG, one team's details by its
 * ID and the active CG, and a posted status update for a team member. Only the menu checks
 * connectivity first.
 */
using System;
using System.Threading.Tasks;
using CalvaNo.Models;
using CalvaNo.Helpers;
using CalvaNo.Services.Interfaces;

namespace CalvaNo.Services
{
    class TeamsRepository : ITeamsRepository
    {
        public async Task<TeamsMenu> GetMenuAsync()
        {
            var fullMenu = new TeamsMenu();

            // Offline, no request is made and the new TeamsMenu comes back with MenuItems as its
            // constructor left it.
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                var requestUri = "/api/Teams/Member?mg=" + Settings.MG;
                fullMenu.MenuItems = await SermonNotesAPI.GetListAsync<TeamsMenuItem>(requestUri);
            }

            return fullMenu;
        }

        public async Task<TeamDetails> GetTeamDetailsAsync(TeamsMenuItem mi)
        {
            return await SermonNotesAPI.GetDataAsync<TeamDetails>("/api/Teams/Team?id=" + mi.ID + "&cg=" + Settings.ActiveCG);
        }

        public async Task UpdateTeamMemberStatusAsync(string id)
        {
            await SermonNotesAPI.UpdateDataAsync("/api/Teams/TeamMember", new { id = id, mg = Settings.MG });
        }
    }
}
