/*
 * Per-device reading count and to-read and favourite flags, one row per article or company, with
 * the shared columns in an abstract base.
 */
using SQLite;

namespace AppsCydeLia.Models
{
    public abstract class Statistiques
    {
        public int nbLectures { get; set; }

        public bool bALire { get; set; }

        public bool bFavori { get; set; }
    }

    public class ArticleCydeliaStats : Statistiques
    {
        [PrimaryKey]
        public int articleCydelia_cle { get; set; }
    }

    public class SocieteCydeliaStats : Statistiques
    {
        [PrimaryKey]
        public int societeCydelia_cle { get; set; }
    }
}
