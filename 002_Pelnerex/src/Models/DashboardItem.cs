/*
 * Plain data for one dashboard entry: title, drawable id, color, and a counter with a visibility
 * flag.
 */
using Android.Graphics;

namespace Pelnerex.Models
{
    public class DashboardItem
    {
        public string Title { get; set; }
        public int DrawableId { get; set; }
        public Color Color { get; set; }
        public bool IsCounterVisible { get; set; }
        public string Count { get; set; }
    }
}
