/*
 * Web-service payload that bundles one article with its related media, categories and universes,
 * each list created empty up front.
 */
using AppsCydeLia.Models;
using SQLite;
using System.Collections.Generic;

namespace AppsCydeLia.Ws.Responses
{
    public class Article_Response
    {
        /// <summary>
        /// SQLite assigns this key on insert whenever the payload is saved as a row.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }

        public AppsCydeLia.Models.ArticleCydelia articleCydelia { get; set; }

        public List<Media> media { get; set; }

        public List<CategorieCydeLia> categorieCydeLia { get; set; }

        public List<UniversCydeLia> universCydeLia { get; set; }

        /// <summary>
        /// Starting every collection empty, rather than null, lets callers enumerate or add items
        /// straight away.
        /// </summary>
        public Article_Response()
        {
            this.articleCydelia = new AppsCydeLia.Models.ArticleCydelia();
            this.media = new List<AppsCydeLia.Models.Media>();
            this.categorieCydeLia = new List<AppsCydeLia.Models.CategorieCydeLia>();
            this.universCydeLia = new List<AppsCydeLia.Models.UniversCydeLia>();
        }
    }
}
