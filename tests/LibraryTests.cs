using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AppsCydeLia.Db;
using AppsCydeLia.ModelsExternes;
using AppsCydeLia.ModelsWebservices;
using CydeLiaStub;
using SQLite;
using Xunit;
using static AppsCydeLia.Db.DBSqlite;

namespace Tests
{
    // The library against the back-end stand-in started in process on a free loopback port
    public class LibraryFixture : IDisposable
    {
        public readonly CydeLiaServer Server;
        public readonly DBSqlite Db;
        /// <summary>
        /// A new GUID in the file name gives each fixture its own database file.
        /// </summary>
        public readonly string Url, DbPath = Path.Combine(Path.GetTempPath(), "cydelia-" + Guid.NewGuid().ToString("N") + ".db3");
        /// <summary>
        /// The result of the first registration, which SyncFillsTheStore expects to be 1.
        /// </summary>
        public readonly int SyncResult;

        /// <summary>
        /// Binding to port 0 makes the OS pick an unused loopback port. The listener is then
        /// stopped, so the port is free for the server to bind.
        /// </summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public LibraryFixture()
        {
            int port = FreePort();
            Server = CydeLiaServer.Start(Path.Combine(AppContext.BaseDirectory, "data.json"), port);
            Url = "http://127.0.0.1:" + port + "/";
            Db = Open(DbPath, Url);
            SyncResult = Db.RC_RegisterDevice().Result;
        }

        public static DBSqlite Open(string path, string url)
        {
            Environment.SetEnvironmentVariable("CYDELIA_WS_URL", url);
            DBSqlite db = DBSqlite.CreateInstance(new SQLiteConnection(path), path);
            db.WsInit(deferredPhotoLoad: true);
            db.domaineCle = 58;
            db.appInfos = new AppInfos { os = "Android", appli = "CampingTravelClub.it", uid = db.GetParametres(0).parametres.uid, language = "it" };
            return db;
        }

        public void Dispose()
        {
            // The database is closed before its file is deleted.
            Db.CloseInstance(true);
            Server.Dispose();
            File.Delete(DbPath);
        }
    }

    [CollectionDefinition("CydeLia", DisableParallelization = true)]
    public class CydeLiaCollection : ICollectionFixture<LibraryFixture> { }

    [Collection("CydeLia")]
    public class LibraryTests
    {
        private readonly LibraryFixture f;
        private static readonly List<TypeArticle> Pitch = new List<TypeArticle> { TypeArticle.Vente };
        private static readonly List<TypeArticle> Stays = new List<TypeArticle> { TypeArticle.PITCH, TypeArticle.RENTAL_STAY };

        public LibraryTests(LibraryFixture f) { this.f = f; }

        /// <summary>
        /// Lists offer ids for the given article types, with optional universe, category and search
        /// filters; the default sort is date, newest first.
        /// </summary>
        private List<OfferViewModel> Offers(List<TypeArticle> types, List<int> u = null, List<int> c = null, string search = null,
            SortFlags sort = SortFlags.Date | SortFlags.Desc) => f.Db.GetListeOfferViewModel(types, u, c, search, null, sort).lstOfferViewModel;

        [Fact]
        public void SyncFillsTheStore()
        {
            // 1 means the sync succeeded; NoServerReachable shows -1 when nothing answers.
            Assert.Equal(1, f.SyncResult);
            Assert.Equal(1, f.Db.GetConfig(1).config.bddSchemaVersion);
            Assert.Equal(new[] { "Mare", "Montagna", "Lago" }, f.Db.GetListeUniverseViewModel().Select(u => u.Name));
            Assert.Equal(5, f.Db.GetListeCategoryViewModel(null).Count);
            // Filtering categories by universe 2 gives ids 22 then 21, in that order.
            Assert.Equal(new[] { 22, 21 }, f.Db.GetListeCategoryViewModel(new List<int> { 2 }).Select(c => c.Id));
            var a = f.Db.GetArticleAvecSociete(101, true);
            Assert.Equal("Piazzola vista mare", a.articleAisRM.articleCydelia.titre);
            Assert.Equal("Mare", a.articleAisRM.universCydeLia.libelle);
            Assert.Equal(11, a.articleAisRM.categorieCydeLia.categorieCydeLia_cle);
            Assert.Equal("http://media.campingtravelclub.it/baiaverde/piazzola.jpg", a.articleAisRM.media.Single().uri);
            Assert.Equal("+39 0565 701234", a.societeAisRM.societe.coord.tel);
            Assert.Equal("San Vincenzo", a.societeAisRM.geolocalisation.ville);
            Assert.Equal(2, a.societeAisRM.media.Count(m => m.type == (int)TypeMedia.Photo));
            var s = f.Db.GetSocieteAvecListeArticles(2, null, sort: SortFlags.ArticleTypeEtRangPuisDateDebutDesc, includeMedias: true);
            // This sort puts store 2's articles in the order 203, 204, 201, 202.
            Assert.Equal(new[] { 203, 204, 201, 202 }, s.lstArticlesAisRM.Select(x => x.articleCydelia.articleCydelia_cle));
        }

        [Fact]
        public void OfferListsByTypeUniverseCategorySearchAndSort()
        {
            // With date descending, 201 comes before 101.
            Assert.Equal(new[] { 201, 101 }, Offers(Pitch).Select(o => o.Id));
            Assert.Equal(new[] { 201, 102, 202, 101, 301 }, Offers(Stays).Select(o => o.Id));
            Assert.Equal(new[] { 302, 203, 103 }, Offers(new List<TypeArticle> { TypeArticle.Neutre }, sort: SortFlags.FechePeremptionDesc).Select(o => o.Id));
            Assert.Equal(new[] { 102, 101 }, Offers(Stays, new List<int> { 1 }).Select(o => o.Id));
            Assert.Equal(new[] { 202 }, Offers(Stays, new List<int> { 2 }, new List<int> { 22 }).Select(o => o.Id));
            // The search ignores case: "LAGO" finds offer 301.
            Assert.Equal(new[] { 301 }, Offers(Stays, search: "LAGO").Select(o => o.Id));
            // The ids are sorted inside the test, so this check does not depend on the order the
            // search returns.
            Assert.Equal(new[] { 202, 201 }, Offers(Stays, search: "dolomiti").Select(o => o.Id).OrderByDescending(i => i));
            var o101 = Offers(Pitch).Single(o => o.Id == 101);
            Assert.Equal("Camping Baia Verde", o101.Store);
            Assert.Equal("http://media.campingtravelclub.it/baiaverde/piazzola.jpg", o101.UriMedia);
            // The last argument set to false leaves UriMedia null.
            Assert.Null(f.Db.GetListeOfferViewModel(Pitch, null, null, null, null, SortFlags.Date, false).lstOfferViewModel[0].UriMedia);
        }

        [Fact]
        public void StoreListsByTypeUniverseCategoryAndSearch()
        {
            List<StoreViewModel> Stores(List<TypeArticle> t, List<int> u = null, List<int> c = null, string s = null) =>
                f.Db.GetListeStoreViewModel(false, t, null, u, c, s).lstStoreViewModel;
            Assert.Equal(new[] { "Camping Baia Verde", "Camping Dolomiti Sole" }, Stores(Pitch).Select(s => s.Title));
            Assert.Equal(3, Stores(Stays).Count);
            Assert.Equal(new[] { 3 }, Stores(new List<TypeArticle> { TypeArticle.HebergementLocation }, new List<int> { 3 }).Select(s => s.Id));
            Assert.Equal(new[] { 2 }, Stores(Stays, null, new List<int> { 22 }).Select(s => s.Id));
            Assert.Equal(new[] { 1 }, Stores(Stays, s: "bungalow").Select(s => s.Id));
            var lago = Stores(Stays).Single(s => s.Id == 3);
            // An empty second address line comes back as "", not null.
            Assert.Equal(new[] { "Lungolago Marconi 8", "", "37017", "Lazise", "Italia" }, new[] { lago.Address1, lago.Address2, lago.PostalCode, lago.City, lago.Country });
            Assert.Equal("http://media.campingtravelclub.it/lagoazzurro/lago.jpg", lago.UriMedia);
        }

        [Fact]
        public void ReadingMarksRead()
        {
            Assert.True(Offers(Stays).Single(o => o.Id == 301).bToRead);
            var a = f.Db.GetArticleAvecSociete(301, true);
            // Counting one reading clears the to-read mark of offer 301 only; 202 stays unread.
            f.Db.Statistiques_IncNbLectures(a.articleAisRM.articleCydeliaStats);
            Assert.False(Offers(Stays).Single(o => o.Id == 301).bToRead);
            Assert.True(Offers(Stays).Single(o => o.Id == 202).bToRead);
            f.Db.Statistiques_IncNbLectures(f.Db.GetSocieteAvecListeArticles(3, null).societeAisRM.societeCydeliaStats);
            Assert.False(f.Db.GetListeStoreViewModel(false, Stays, 3, null, null, null).lstStoreViewModel.Single().bToRead);
            // A second registration, a new sync, does not bring back the to-read mark.
            Assert.Equal(1, f.Db.RC_RegisterDevice().Result);
            Assert.False(Offers(Stays).Single(o => o.Id == 301).bToRead);
        }

        [Fact]
        public void LoginAndLostPassword()
        {
            Assert.True(f.Db.RC_ConnexionAuth().Result);
            Assert.False(f.Db.RC_Connexion("mario.rossi", "sbagliata", 58).Result);
            Assert.True(f.Db.RC_Connexion("mario.rossi", "Tenda2026", 58).Result);
            Assert.True(f.Db.WsIsConnected());
            // updateDevice needs both the session just opened and a device uid registered earlier
            // by the fixture.
            Assert.True(f.Db.RC_UpdateDevice().Result);
            Assert.True(f.Db.RC_MdpPerdu(58, "Mario.Rossi@example.it").Result);
            Assert.False(f.Db.RC_MdpPerdu(58, "nessuno@example.it").Result);
        }

        [Fact]
        public void CardsBalancesTransactions()
        {
            Assert.True(f.Db.RC_Connexion("mario.rossi", "Tenda2026", 58).Result);
            CarteAis carte = f.Db.RC_GetCartes().Result.Single();
            Assert.Equal("6006491234567890", carte.numeroCarte);
            List<SoldeCarteAis> soldes = f.Db.RC_GetSoldesCarte(carte.numeroCarte).Result;
            // The balances keep the order of the data file; the first is 25.5.
            Assert.Equal(new[] { "SFFid", "UNITE", "SFPme", "Coupo", "Droit", "Jeux" }, soldes.Select(s => s.application));
            Assert.Equal(25.5m, soldes[0].soldeCarte);
            SoldeCarteAis jeux = soldes.Single(s => s.application == "Jeux");
            Assert.Equal(3, f.Db.RC_GetTransactions(jeux.numeroLicence, jeux.numeroCarte).Result.Count);
            // An unknown card number matches no card of the session, so the result is null.
            Assert.Null(f.Db.RC_GetSoldesCarte("0000").Result);
        }

        [Fact]
        public void HolderReadAndUpdate()
        {
            Assert.True(f.Db.RC_Connexion("mario.rossi", "Tenda2026", 58).Result);
            InformationsPorteur infos = f.Db.RC_GetInformationsPorteur().Result;
            Assert.Equal(new[] { "Mr", "Mario", "Rossi", "1980-04-12", "Roma" }, new[] { infos.genre, infos.prenom, infos.nom, infos.dateNaissance, infos.ville });
            infos.ville = "Milano";
            infos.passw = null;
            ResultatAvecInfos r = f.Db.RC_SetInformationsPorteur(infos).Result;
            Assert.True(r.resultat);
            Assert.Equal("Milano", f.Db.RC_GetInformationsPorteur().Result.ville);
            Assert.True(f.Db.RC_Connexion("mario.rossi", "Tenda2026", 58).Result);
        }

        [Fact]
        public void NoServerReachable()
        {
            // A separate database, pointed at a free port where nothing listens.
            string path = Path.Combine(Path.GetTempPath(), "cydelia-" + Guid.NewGuid().ToString("N") + ".db3");
            DBSqlite db = LibraryFixture.Open(path, "http://127.0.0.1:" + LibraryFixture.FreePort() + "/");
            try
            {
                Assert.Equal(-1, db.RC_RegisterDevice().Result);
                Assert.False(db.RC_Connexion("mario.rossi", "Tenda2026", 58).Result);
                Assert.False(db.WsIsConnected());
                Assert.False(db.RC_MdpPerdu(58, "mario.rossi@example.it").Result);
                Assert.Null(db.RC_GetCartes().Result);
                Assert.Null(db.RC_GetInformationsPorteur().Result);
                Assert.False(db.RC_SetInformationsPorteur(new InformationsPorteur()).Result.resultat);
                // Re-initialising the shared database while the variable holds the dead URL makes
                // it fail too, but its offers already stored locally are still readable.
                f.Db.WsInit(true);
                Assert.Equal(-1, f.Db.RC_RegisterDevice().Result);
                Assert.Equal(2, Offers(Pitch).Count);
            }
            finally
            {
                db.CloseInstance(true);
                File.Delete(path);
                // Restores the fixture's URL and re-initialises, so later tests reach the back end
                // again.
                Environment.SetEnvironmentVariable("CYDELIA_WS_URL", f.Url);
                f.Db.WsInit(true);
            }
        }
    }
}
