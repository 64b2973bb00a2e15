/*
 * Pairs an ID with a member's MG.
 */
namespace CalvaNo.Models
{
    public class MemberKey
    {
        public string ID { get; set; }
        public string MG { get; set; }
    }
}
