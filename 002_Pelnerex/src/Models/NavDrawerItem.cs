/*
 * Plain data for one drawer entry: title, icon id and an optional counter.
 */
namespace Pelnerex.Models
{
    public class NavDrawerItem
    {
        public string Title { get; set; }
        public int Icon { get; set; }
        public bool IsCounterVisible { get; set; }
        public string Count { get; set; }
    }
}
