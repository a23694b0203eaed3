/*
 * One media row, tied either to an article or to a company through one of two nullable keys.
 */
using SQLite;

namespace AppsCydeLia.Models
{
    public class Media
    {
        [PrimaryKey]
        public int media_cle { get; set; }

        public int type { get; set; }

        public string uri { get; set; }

        public int? articleCydelia_cle { get; set; }

        public int? societeCydelia_cle { get; set; }
    }
}
