/*
 * Holds a member's role and mute flags plus team and event leader IDs, each list of IDs kept as a
 * single string.
 */
namespace CalvaNo.Models
{
    public class MemberStats
    {
        public bool IsAdmin { get; set; }
        public bool IsPastor { get; set; }
        public bool IsStaff { get; set; }
        public bool IsMuted { get; set; }

        public string TeamLeaderIDs { get; set; }

        public string EventLeaderIDs { get; set; }
    }
}
