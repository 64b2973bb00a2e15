/*
 * One team as listed in the teams menu, with whether the member belongs to it.
 */
namespace CalvaNo.Models
{
    public class TeamsMenuItem
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public bool IsMember { get; set; }
        public string FrequencyDesc { get; set; }
        public string ShortDesc { get; set; }
    }
}
