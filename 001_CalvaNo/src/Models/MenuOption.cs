/*
 * One menu choice: a byte value with display text and a description.
 */
namespace CalvaNo.Models
{
    public class MenuOption
    {
        public byte Value { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
