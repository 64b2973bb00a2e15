/*
 * Plain data for one team: name, frequency text, description, and the leader's name, e-mail and
 * picture URL.
 */
namespace CalvaNo.Models
{
    public class TeamDetails
    {
        public string Name { get; set; }
        public string FrequencyDesc { get; set; }
        public string Description { get; set; }
        public string TeamLeader { get; set; }
        public string TeamLeaderEmail { get; set; }
        public string TeamLeaderImgURL { get; set; }
    }
}
