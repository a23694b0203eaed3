/*
 * Defines the SQLite rows for articles and their links to universes and categories. The article
 * key comes from the service, while link rows get a local auto-increment id, so nothing stops one
 * pair from being stored twice.
 */
using SQLite;

namespace AppsCydeLia.Models
{
    public class ArticleCydelia
    {
        [PrimaryKey]
        public int articleCydelia_cle { get; set; }

        public int societeCydelia_cle { get; set; }

        public int type { get; set; }

        public int rang { get; set; }

        public string titre { get; set; }

        public string resume { get; set; }

        public string description { get; set; }

        // yyyy-MM-dd
        public string dateDebutOffre { get; set; }

        /// <summary>
        /// Sorted as text by the expiry sort, so it needs the same fixed format as the start date.
        /// </summary>
        public string dateFinOffre { get; set; }
    }

    // Liens d'un article vers ses univers et ses catégories
    public class ArticleUnivers
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        public int articleCydelia_cle { get; set; }

        public int universCydeLia_cle { get; set; }
    }

    public class ArticleCategorie
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        public int articleCydelia_cle { get; set; }

        public int categorieCydeLia_cle { get; set; }
    }
}
