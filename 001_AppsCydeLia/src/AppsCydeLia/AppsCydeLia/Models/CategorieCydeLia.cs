/*
 * One category row, keyed by the service and tied by key to its parent universe.
 */
using SQLite;

namespace AppsCydeLia.Models
{
    public class CategorieCydeLia
    {
        [PrimaryKey]
        public int categorieCydeLia_cle { get; set; }

        public int universCydeLia_cle { get; set; }

        public string libelle { get; set; }
    }
}
