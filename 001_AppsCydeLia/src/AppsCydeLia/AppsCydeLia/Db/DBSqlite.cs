/*
 * Keeps a local SQLite copy of the service's referential and of the device's own data, and turns
 * them into view models for the screens. CreateInstance must be called first: it stores the single
 * shared instance, creates every table and seeds Config row 1, and GetInstance then returns that
 * instance. Reads go through Articles, which loads the article table and filters it with LINQ,
 * then through Trier for ordering, then through LireArticle or LireSociete, which fetch related
 * rows by key. EnregistrerReferentiel, fed by RC_RegisterDevice, wipes and refills only the
 * referential tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppsCydeLia.Models;
using AppsCydeLia.ModelsExternes;
using AppsCydeLia.ModelsWebservices;
using SQLite;

namespace AppsCydeLia.Db
{
    // Cache local SQLite du référentiel CydeLia et client du web service (DBSqlite.Ws.cs)
    public partial class DBSqlite
    {
        /// <summary>
        /// Mirrors the integer ArticleCydelia.type column. The aliases share numbers, so Vente,
        /// PETIT_ANNONCE and PITCH are all 5 and filter the same articles.
        /// </summary>
        public enum TypeArticle
        {
            Inconnu = 0,
            Neutre = 1,
            Bons_plans = 2,
            Evenement = 3,
            Qrcode = 4,
            Vente = 5,
            PETIT_ANNONCE = Vente,
            PITCH = Vente,
            HebergementLocation = 6,
            RENTAL_STAY = HebergementLocation
        }

        public enum TypeMedia
        {
            Photo = 1
        }

        /// <summary>
        /// Trier tests the flags in a fixed order: ArticleTypeEtRangPuisDateDebutDesc, then
        /// FechePeremptionDesc, then Date. When several are set, only the first match counts. Desc
        /// only matters together with Date, and 0 keeps the table order.
        /// </summary>
        [Flags]
        public enum SortFlags
        {
            Date = 1,
            Desc = 2,
            FechePeremptionDesc = 4,
            ArticleTypeEtRangPuisDateDebutDesc = 8
        }

        // Version du schéma écrite dans Config à la création du fichier
        public const int bddSchemaVersion = 1;

        /// <summary>
        /// Set by CreateInstance, and cleared by CloseInstance only while it still refers to the
        /// instance being closed.
        /// </summary>
        private static DBSqlite instance;

        private SQLiteConnection db;

        public int? domaineCle { get; set; }

        public AppInfos appInfos { get; set; }

        /// <summary>
        /// Filled by EnregistrerReferentiel, and emptied by CloseInstance when deleteReferentiel is
        /// true.
        /// </summary>
        private static readonly Type[] tablesReferentiel = {
            typeof(UniversCydeLia), typeof(CategorieCydeLia), typeof(SocieteCydelia), typeof(Societe), typeof(Coordonnees),
            typeof(Geolocalisation), typeof(Metier), typeof(Media), typeof(ArticleCydelia), typeof(ArticleUnivers),
            typeof(ArticleCategorie), typeof(TypeProfilSociete) };

        /// <summary>
        /// Local state: settings, config, and read and favourite flags. EnregistrerReferentiel
        /// never clears these, so the flags survive a refresh.
        /// </summary>
        private static readonly Type[] tablesDonnees = { typeof(Parametres), typeof(Config), typeof(ArticleCydeliaStats), typeof(SocieteCydeliaStats) };

        /// <summary>
        /// sqlite-net's CreateTable creates missing tables and adds missing columns but keeps
        /// existing rows, so opening an existing file keeps its data.
        /// </summary>
        public static DBSqlite CreateInstance(SQLiteConnection connexion, string dbPath)
        {
            instance = new DBSqlite { db = connexion };
            foreach (Type t in tablesReferentiel.Concat(tablesDonnees))
                connexion.CreateTable(t);
            if (connexion.Find<Config>(1) == null)
                connexion.Insert(new Config { id = 1, bddSchemaVersion = bddSchemaVersion });
            return instance;
        }

        public static DBSqlite GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Deletes rows without dropping tables. For example, CloseInstance(false, true) empties
        /// the referential, keeps stats and settings, and leaves the connection open.
        /// </summary>
        public void CloseInstance(bool fermer, bool deleteReferentiel = false, bool deleteDatas = false)
        {
            foreach (Type t in (deleteReferentiel ? tablesReferentiel : new Type[0]).Concat(deleteDatas ? tablesDonnees : new Type[0]))
                db.DeleteAll(db.GetMapping(t));
            if (fermer)
            {
                db.Close();
                if (instance == this)
                    instance = null;
            }
        }

        public ParametresRM GetParametres(int id)
        {
            // A missing row is created on first read with a fresh GUID, so later reads of the same
            // id return the same uid.
            Parametres parametres = db.Find<Parametres>(id);
            if (parametres == null)
            {
                parametres = new Parametres { id = id, uid = Guid.NewGuid().ToString() };
                db.Insert(parametres);
            }
            return new ParametresRM { parametres = parametres };
        }

        public void SetParametres(Parametres parametres)
        {
            // InsertOrReplace keys on id, so this also creates a row that is missing.
            db.InsertOrReplace(parametres);
        }

        public ConfigRM GetConfig(int id)
        {
            // config is null when no row has this id; only id 1 is seeded.
            return new ConfigRM { config = db.Find<Config>(id) };
        }

        /// <summary>
        /// Update matches by primary key, so the object must be a stats row that already exists; an
        /// unknown key updates nothing.
        /// </summary>
        public void Statistiques_IncNbLectures(Statistiques stats)
        {
            if (stats == null)
                return;
            stats.nbLectures++;
            stats.bALire = false;
            db.Update(stats);
        }

        /// <summary>
        /// Each article costs a stats lookup, a Societe lookup and, with includeMedias, a Media
        /// query. A missing title or store becomes an empty string, and an article with no stats
        /// row shows as neither to-read nor favourite.
        /// </summary>
        public ListeOfferViewModelRM GetListeOfferViewModel(List<TypeArticle> types, List<int> universKeys, List<int> categorieKeys, string search,
            int? societe = null, SortFlags sort = SortFlags.Date | SortFlags.Desc, bool includeMedias = true)
        {
            var lst = new List<OfferViewModel>();
            foreach (ArticleCydelia a in Trier(Articles(types, universKeys, categorieKeys, search, societe), sort))
            {
                ArticleCydeliaStats stats = db.Find<ArticleCydeliaStats>(a.articleCydelia_cle);
                lst.Add(new OfferViewModel
                {
                    Id = a.articleCydelia_cle,
                    Type = a.type,
                    Title = a.titre ?? string.Empty,
                    Summary = a.resume,
                    Store = db.Find<Societe>(a.societeCydelia_cle)?.enseigne ?? string.Empty,
                    UriMedia = includeMedias ? PremierePhoto(MediasArticle(a.articleCydelia_cle)) : null,
                    bToRead = stats != null && stats.bALire,
                    bFavorite = stats != null && stats.bFavori
                });
            }
            return new ListeOfferViewModelRM { lstOfferViewModel = lst };
        }

        // Les sociétés ayant des articles de ces types (mêmes filtres que les offres), par enseigne
        public ListeStoreViewModelRM GetListeStoreViewModel(bool bFavorisSeulement, List<TypeArticle> types, int? societe, List<int> universKeys,
            List<int> categorieKeys, string search)
        {
            var lst = new List<StoreViewModel>();
            // Gives one entry per distinct company key among the matching articles, so a company
            // with no matching article never appears.
            foreach (int cle in Articles(types, universKeys, categorieKeys, search, societe).Select(a => a.societeCydelia_cle).Distinct())
            {
                SocieteCydeliaRMobileV1 s = LireSociete(cle, true);
                // Skips keys with no Societe row. With bFavorisSeulement, a company with no stats
                // row counts as not favourite.
                if (s.societe == null || (bFavorisSeulement && s.societeCydeliaStats?.bFavori != true))
                    continue;
                // A missing location becomes a blank one, so the address fields read as empty
                // strings and the position as 0,0.
                Geolocalisation g = s.geolocalisation ?? new Geolocalisation();
                lst.Add(new StoreViewModel
                {
                    Id = cle,
                    Title = s.societe.enseigne ?? string.Empty,
                    Address1 = g.adresse1 ?? string.Empty,
                    Address2 = g.adresse2 ?? string.Empty,
                    Address3 = g.complementAdresse ?? string.Empty,
                    PostalCode = g.codePostal ?? string.Empty,
                    City = g.ville ?? string.Empty,
                    Country = g.pays ?? string.Empty,
                    Latitude = g.latitude,
                    Longitude = g.longitude,
                    UriMedia = PremierePhoto(s.media),
                    bToRead = s.societeCydeliaStats != null && s.societeCydeliaStats.bALire
                });
            }
            // Sorting happens after filling, so stores whose enseigne is null (empty Title) come
            // first.
            return new ListeStoreViewModelRM { lstStoreViewModel = lst.OrderBy(s => s.Title).ToList() };
        }

        public List<UniverseViewModel> GetListeUniverseViewModel()
        {
            // ToList runs the ORDER BY in SQLite before the view models are built in memory.
            return db.Table<UniversCydeLia>().OrderBy(u => u.position).ToList()
                .Select(u => new UniverseViewModel { Id = u.universCydeLia_cle, Name = u.libelle }).ToList();
        }

        // Les catégories des univers donnés (toutes sans univers)
        public List<CategoryViewModel> GetListeCategoryViewModel(List<int> universKeys)
        {
            // Loads the whole table, then filters in memory with universKeys.Contains and orders
            // by label.
            return db.Table<CategorieCydeLia>().ToList()
                .Where(c => universKeys == null || universKeys.Count == 0 || universKeys.Contains(c.universCydeLia_cle))
                .OrderBy(c => c.libelle)
                .Select(c => new CategoryViewModel { Id = c.categorieCydeLia_cle, Name = c.libelle }).ToList();
        }

        /// <summary>
        /// No universe, category or search filter is applied. Null types lists every article of the
        /// company.
        /// </summary>
        public SocieteAvecListeArticlesRM GetSocieteAvecListeArticles(int cle, List<TypeArticle> types, SortFlags sort = SortFlags.Date | SortFlags.Desc,
            bool includeMedias = true)
        {
            return new SocieteAvecListeArticlesRM
            {
                societeAisRM = LireSociete(cle, includeMedias),
                lstArticlesAisRM = Trier(Articles(types, null, null, null, cle), sort).Select(a => LireArticle(a, includeMedias)).ToList()
            };
        }

        public ArticleAvecSocieteRM GetArticleAvecSociete(int cle, bool includeMedias)
        {
            // An unknown key gives an object with both parts null instead of null itself.
            ArticleCydelia a = db.Find<ArticleCydelia>(cle);
            if (a == null)
                return new ArticleAvecSocieteRM();
            return new ArticleAvecSocieteRM { articleAisRM = LireArticle(a, includeMedias), societeAisRM = LireSociete(a.societeCydelia_cle, includeMedias) };
        }

        /// <summary>
        /// Filters combine with AND. A null argument skips its filter, but an empty non-null list
        /// matches nothing: types null gives all articles, while an empty types list gives none.
        /// The link tables are read at once, but the Where clauses are lazy, so the search lookups
        /// run while the caller enumerates the result.
        /// </summary>
        private IEnumerable<ArticleCydelia> Articles(List<TypeArticle> types, List<int> universKeys, List<int> categorieKeys, string search, int? societe)
        {
            IEnumerable<ArticleCydelia> articles = db.Table<ArticleCydelia>().ToList();
            if (types != null)
                articles = articles.Where(a => types.Contains((TypeArticle)a.type));
            if (societe != null)
                articles = articles.Where(a => a.societeCydelia_cle == societe.Value);
            if (universKeys != null)
            {
                var cles = db.Table<ArticleUnivers>().ToList().Where(l => universKeys.Contains(l.universCydeLia_cle)).Select(l => l.articleCydelia_cle).ToList();
                articles = articles.Where(a => cles.Contains(a.articleCydelia_cle));
            }
            if (categorieKeys != null)
            {
                var cles = db.Table<ArticleCategorie>().ToList().Where(l => categorieKeys.Contains(l.categorieCydeLia_cle)).Select(l => l.articleCydelia_cle).ToList();
                articles = articles.Where(a => cles.Contains(a.articleCydelia_cle));
            }
            // Matches title, then summary, then store name; thanks to ||, the Societe lookup runs
            // only when the first two miss.
            if (!string.IsNullOrEmpty(search))
                articles = articles.Where(a => Contient(a.titre, search) || Contient(a.resume, search)
                    || Contient(db.Find<Societe>(a.societeCydelia_cle)?.enseigne, search));
            return articles;
        }

        private static bool Contient(string texte, string search)
        {
            // Ordinal ignore-case: "pizza" finds "PIZZA Roma", but "cafe" does not find "Café",
            // because accents are not folded.
            return texte != null && texte.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static IEnumerable<ArticleCydelia> Trier(IEnumerable<ArticleCydelia> articles, SortFlags sort)
        {
            // Dates are compared as ordinal strings, which follows calendar order only for the
            // fixed yyyy-MM-dd form; null dates sort lowest. This branch orders by type and rank
            // ascending, then by start date descending.
            if (sort.HasFlag(SortFlags.ArticleTypeEtRangPuisDateDebutDesc))
                return articles.OrderBy(a => a.type).ThenBy(a => a.rang).ThenByDescending(a => a.dateDebutOffre, StringComparer.Ordinal);
            if (sort.HasFlag(SortFlags.FechePeremptionDesc))
                return articles.OrderByDescending(a => a.dateFinOffre, StringComparer.Ordinal);
            if (sort.HasFlag(SortFlags.Date))
                return sort.HasFlag(SortFlags.Desc) ? articles.OrderByDescending(a => a.dateDebutOffre, StringComparer.Ordinal)
                    : articles.OrderBy(a => a.dateDebutOffre, StringComparer.Ordinal);
            return articles;
        }

        private List<Media> MediasArticle(int cle)
        {
            // The WHERE runs in SQLite and keeps only the media linked to this article.
            return db.Table<Media>().Where(m => m.articleCydelia_cle == cle).ToList();
        }

        private static string PremierePhoto(List<Media> medias)
        {
            // Returns the URI of the first type-1 media in query order, or null when there is
            // none.
            return medias.FirstOrDefault(m => m.type == (int)TypeMedia.Photo)?.uri;
        }

        private ArticleCydeliaRMobileV1 LireArticle(ArticleCydelia a, bool includeMedias)
        {
            int cle = a.articleCydelia_cle;
            // An article may have several universe or category links; only the first one found is
            // shown.
            ArticleUnivers univers = db.Table<ArticleUnivers>().FirstOrDefault(l => l.articleCydelia_cle == cle);
            ArticleCategorie categorie = db.Table<ArticleCategorie>().FirstOrDefault(l => l.articleCydelia_cle == cle);
            return new ArticleCydeliaRMobileV1
            {
                articleCydelia = a,
                articleCydeliaStats = db.Find<ArticleCydeliaStats>(cle),
                universCydeLia = univers == null ? null : db.Find<UniversCydeLia>(univers.universCydeLia_cle),
                categorieCydeLia = categorie == null ? null : db.Find<CategorieCydeLia>(categorie.categorieCydeLia_cle),
                media = includeMedias ? MediasArticle(cle) : new List<Media>()
            };
        }

        private SocieteCydeliaRMobileV1 LireSociete(int cle, bool includeMedias)
        {
            // Every part shares the company key. coord is ignored by SQLite, so it is read from
            // Coordonnees here, or set to an empty object if that row is missing. An unknown key
            // gives all parts null except the media list.
            Societe societe = db.Find<Societe>(cle);
            if (societe != null)
                societe.coord = db.Find<Coordonnees>(cle) ?? new Coordonnees();
            return new SocieteCydeliaRMobileV1
            {
                societeCydelia = db.Find<SocieteCydelia>(cle),
                societeCydeliaStats = db.Find<SocieteCydeliaStats>(cle),
                societe = societe,
                geolocalisation = db.Find<Geolocalisation>(cle),
                metier = db.Find<Metier>(cle),
                media = includeMedias ? db.Table<Media>().Where(m => m.societeCydelia_cle == cle).ToList() : new List<Media>()
            };
        }

        // Remplace le référentiel local par celui reçu ; les nouveaux articles et sociétés sont à lire
        private void EnregistrerReferentiel(Referentiel r)
        {
            // RunInTransaction rolls back and rethrows on any exception, so a failure part way
            // through (a duplicate key, a null part) restores the previous referential instead of
            // leaving tables half empty.
            db.RunInTransaction(() =>
            {
                foreach (Type t in tablesReferentiel)
                    db.DeleteAll(db.GetMapping(t));
                db.InsertAll(r.universCydeLia);
                db.InsertAll(r.categorieCydeLia);
                foreach (SocieteCydeliaRMobileV1 s in r.societes)
                {
                    // Every part's key is overwritten with the societeCydelia key, since each
                    // table uses it as its primary key. Every company in the reply must therefore
                    // include societe, coord, geolocalisation and metier.
                    int cle = s.societeCydelia.societeCydelia_cle;
                    s.societe.societeCydelia_cle = cle;
                    s.societe.coord.societeCydelia_cle = cle;
                    s.geolocalisation.societeCydelia_cle = cle;
                    s.metier.societeCydelia_cle = cle;
                    db.InsertAll(new object[] { s.societeCydelia, s.societe, s.societe.coord, s.geolocalisation, s.metier });
                    s.media.ForEach(m => m.societeCydelia_cle = cle);
                    db.InsertAll(s.media);
                    // Existing stats rows are kept, so only companies never seen before are marked
                    // to read, and earlier read and favourite flags survive.
                    if (db.Find<SocieteCydeliaStats>(cle) == null)
                        db.Insert(new SocieteCydeliaStats { societeCydelia_cle = cle, bALire = true });
                }
                foreach (Ws.Responses.Article_Response a in r.articles)
                {
                    int cle = a.articleCydelia.articleCydelia_cle;
                    db.Insert(a.articleCydelia);
                    a.media.ForEach(m => m.articleCydelia_cle = cle);
                    db.InsertAll(a.media);
                    // Link rows are rebuilt from the article's universe and category lists; their
                    // id is auto-incremented locally.
                    db.InsertAll(a.universCydeLia.Select(u => new ArticleUnivers { articleCydelia_cle = cle, universCydeLia_cle = u.universCydeLia_cle }));
                    db.InsertAll(a.categorieCydeLia.Select(c => new ArticleCategorie { articleCydelia_cle = cle, categorieCydeLia_cle = c.categorieCydeLia_cle }));
                    if (db.Find<ArticleCydeliaStats>(cle) == null)
                        db.Insert(new ArticleCydeliaStats { articleCydelia_cle = cle, bALire = true });
                }
                // Profile types from every group go into one table; the groups themselves are not
                // stored.
                db.InsertAll(r.groupesProfilSociete.SelectMany(g => g.typeprofilsociete));
            });
        }
    }
}
