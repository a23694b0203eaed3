/*
 * Bundles rows read from SQLite into composite results: one article or company with its related
 * parts, plus thin wrappers around single values and lists. These objects are not stored
 * themselves; DBSqlite builds them, and SocieteCydeliaRMobileV1 also arrives in the service's
 * referential.
 */
using System.Collections.Generic;
using AppsCydeLia.Models;

namespace AppsCydeLia.ModelsExternes
{
    public class ArticleCydeliaRMobileV1
    {
        public ArticleCydelia articleCydelia { get; set; }
        public ArticleCydeliaStats articleCydeliaStats { get; set; }
        public CategorieCydeLia categorieCydeLia { get; set; }
        public UniversCydeLia universCydeLia { get; set; }
        /// <summary>
        /// An empty list, not null, when the caller asks for no media.
        /// </summary>
        public List<Media> media { get; set; }
    }

    // Aussi la forme d'une société dans le référentiel du web service
    public class SocieteCydeliaRMobileV1
    {
        public SocieteCydelia societeCydelia { get; set; }
        public SocieteCydeliaStats societeCydeliaStats { get; set; }
        public Societe societe { get; set; }
        public Geolocalisation geolocalisation { get; set; }
        public Metier metier { get; set; }
        public List<Media> media { get; set; }
    }

    /// <summary>
    /// GetParametres always fills parametres, while ConfigRM may carry a null config.
    /// </summary>
    public class ParametresRM { public Parametres parametres { get; set; } }

    public class ConfigRM { public Config config { get; set; } }

    public class ListeOfferViewModelRM { public List<OfferViewModel> lstOfferViewModel { get; set; } }

    public class ListeStoreViewModelRM { public List<StoreViewModel> lstStoreViewModel { get; set; } }

    public class SocieteAvecListeArticlesRM
    {
        public SocieteCydeliaRMobileV1 societeAisRM { get; set; }
        public List<ArticleCydeliaRMobileV1> lstArticlesAisRM { get; set; }
    }

    public class ArticleAvecSocieteRM
    {
        public ArticleCydeliaRMobileV1 articleAisRM { get; set; }
        public SocieteCydeliaRMobileV1 societeAisRM { get; set; }
    }
}
