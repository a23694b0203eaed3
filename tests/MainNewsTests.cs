using System.Linq;
using System.Text.Json.Nodes;
using AppsCydeLia.Db;
using Xunit;

namespace Tests
{
    public class MainNewsTests : AppTests
    {
        /// <summary>
        /// Takes the item lines under a list's header: the lines after the first one containing
        /// "recyclerView (" for as long as they start with "[".
        /// </summary>
        private static string Items(string screen, string list) =>
            string.Join("\n", screen.Split('\n').SkipWhile(l => !l.Contains(list + " (")).Skip(1).TakeWhile(l => l.TrimStart().StartsWith("[")));

        [Fact]
        public void DrawerShowsTheSectionsAndHomeTilesCountUnread()
        {
            string screen = Start();
            // Home tiles count what is unread: 5 offers, 3 stores, 3 news.
            Assert.Contains("[0] icon=svg/icomoon_offers title=\"Offerte\" count=\"5\"", screen);
            Assert.Contains("[1] icon=svg/icomoon_stores title=\"Strutture\" count=\"3\"", screen);
            Assert.Contains("[2] icon=svg/icomoon_news title=\"Notizie\" count=\"3\"", screen);
            screen = Run("drawer open");
            Assert.Contains("[0] icon=svg/icomoon_home title=\"Home\"", screen);
            Assert.Contains("[4] icon=svg/icomoon_account title=\"Il mio account\"", screen);
            screen = Run("tap left_drawer 3");
            Assert.Contains("title: Notizie", screen);
            Assert.Contains("menu: itemSearch", screen);
            // Picking a section closes the drawer.
            Assert.DoesNotContain("left_drawer", screen);
            // While the drawer is open the section's menu is hidden.
            Assert.DoesNotContain("menu:", Run("drawer open"));
            screen = Run("tap left_drawer 0", "tap recyclerList 3");
            Assert.Contains("title: Il mio account", screen);
            Assert.Contains("btnLogin", screen);
            // Read one news: the news tile counts one less
            screen = Run("drawer open", "tap left_drawer 0", "tap recyclerList 2", "tap recyclerView 0", "back", "back");
            Assert.Contains("title=\"Notizie\" count=\"2\"", screen);
        }

        [Fact]
        public void PositionExtraOpensOffersOrStores()
        {
            Start();
            // Up from an offer seen from a store → offers; up from a store seen from an offer → stores
            string screen = Run("drawer open", "tap left_drawer 2", "tap recyclerView 1", "menu storeDetailMenu_Offers", "menu home");
            Assert.Contains("activity: MainActivity", screen);
            Assert.Contains("title: Offerte", screen);
            Assert.Contains("recyclerOfferView", screen);
            screen = Run("tap recyclerOfferView 0", "menu action_store", "menu home");
            Assert.Contains("title: Strutture", screen);
            Assert.Contains("menu: searchData", screen);
        }

        [Fact]
        public void NewsListSortsSearchesAndGreysRead()
        {
            Start();
            string list = Items(Run("drawer open", "tap left_drawer 3"), "recyclerView");
            // Newest first: bici, then Festa, then Apertura.
            Assert.Matches("bici(.|\n)*Festa(.|\n)*Apertura", list);
            Assert.DoesNotContain("(grey)", list);
            // Two characters is below the minimum of three and raises the dialog instead of
            // searching.
            string screen = Run("query ab", "submit");
            Assert.Contains("dialog: \"Ricerca\" \"Inserisci almeno 3 caratteri.\"", screen);
            screen = Run("dialog positive", "query Festa", "submit");
            Assert.Contains("recyclerView (RecyclerView) 1 items", screen);
            Assert.Contains("title=\"Festa d'estate\"", screen);
            // An empty query restores exactly the list shown before the search.
            Assert.Equal(list, Items(Run("query"), "recyclerView"));
            Assert.Contains("activity: NewsActivity", Run("tap recyclerView 1"));
            list = Items(Run("back"), "recyclerView");
            // Only the opened news is greyed.
            Assert.Contains("[1] (grey)", list);
            Assert.DoesNotContain("[0] (grey)", list);
        }

        [Fact]
        public void NewsDetailShowsArticleStoreAddressValidityAndDescription()
        {
            Start();
            string screen = Run("drawer open", "tap left_drawer 3", "tap recyclerView 1");
            Assert.Contains("title: Notizia", screen);
            Assert.Contains("image=http://media.campingtravelclub.it/dolomitisole/festa.jpg", screen);
            Assert.Contains("widget_expire (CirclePageIndicator) CurrentPage=0", screen);
            Assert.Contains("widget_title (TextView) \"Festa d'estate\"", screen);
            Assert.Contains("widget_name_store (TextView) \"Camping Dolomiti Sole\"", screen);
            Assert.Contains("widget_complement_street (TextView) \"Moso\"", screen);
            // This store has no first address line, so the row is not shown at all.
            Assert.DoesNotContain("widget_add_street", screen);
            Assert.Contains("widget_validity (TextView) \"Dal **01/07/2026** al **08/08/2026**\"", screen);
            Assert.Contains("\"Sabato 8 agosto, ingresso libero per gli ospiti.\"", screen);
            // No description and no photo of its own: the locale's text, the store's photo
            screen = Run("menu home", "tap recyclerView 0");
            Assert.Contains("\"Nessuna descrizione disponibile.\"", screen);
            Assert.Contains("image=http://media.campingtravelclub.it/lagoazzurro/lago.jpg", screen);
            Assert.DoesNotContain("widget_complement_street", screen);
            // Two store photos: the indicator follows the slider
            screen = Run("menu home", "tap recyclerView 2", "page 1");
            Assert.Contains("widget_images_header_top (ViewPager) page 1/2", screen);
            Assert.Contains("image=http://media.campingtravelclub.it/baiaverde/spiaggia.jpg", screen);
            Assert.Contains("widget_expire (CirclePageIndicator) CurrentPage=1", screen);
        }

        [Fact]
        public void NoNewsRaisesTheNoDataAlert()
        {
            // Removes every article of type 1.
            StartServer(data =>
            {
                JsonArray articles = data["referentiel"]["articles"].AsArray();
                // ToList copies the matches first, since removing from the array while iterating
                // it would break the enumeration.
                foreach (JsonNode a in articles.Where(a => (int)a["articleCydelia"]["type"] == 1).ToList())
                {
                    articles.Remove(a);
                }
            });
            string screen = Start();
            Assert.Contains("title=\"Notizie\" count=\"0\"", screen);
            screen = Run("tap recyclerList 2");
            Assert.Contains("dialog: \"Nessun dato\" \"Nessuna notizia disponibile.\"", screen);
            Assert.DoesNotContain("itemSearch", screen);
            // The news come in later (the splash's sync): pulling to refresh shows them
            StopServer();
            StartServer();
            Assert.Equal(1, DBSqlite.GetInstance().RC_RegisterDevice().Result);
            // Closing the dialog keeps the news screen open for the pull to refresh.
            screen = Run("dialog positive", "tap NewsFragment_SwipeRefreshLayout");
            Assert.Contains("recyclerView (RecyclerView) 3 items", screen);
        }
    }
}
