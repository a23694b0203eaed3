/*
 * Plain data for one listed item: media URI, store, title, picto id, text and summary.
 */
namespace Pelnerex.Models
{
    public class ItemViewModel
    {
        public string UriMedia { get; set; }
        public string Store { get; set; }
        public string Title { get; set; }
        public int Picto { get; set; }
        public string Text { get; set; }
        public string Summary { get; set; }
    }
}
