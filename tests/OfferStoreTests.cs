/*
 * Drives the offer and store screens through scripted commands and asserts on the text dump each
 * command returns. Section opens a numbered area (1 gives the offer lists, 2 the store lists), and
 * Run sends taps, page changes, menu items, queries and dialog answers. State carries from one Run
 * to the next within a test, so a back returns to the screen the previous step left, and the
 * selected page decides which tab's items later menu actions use. One test reshapes the served
 * data and the first profile's domain key, then restores the key in a finally block.
 */
using System.Text.Json.Nodes;
using Pelnerex.Models;
using Xunit;

namespace Tests
{
    // Jobs 7-11 and 13: offers, offer detail, stores, store detail, offers of a store, map
    public class OfferStoreTests : AppTests
    {
        [Fact]
        public void OffersListTheirTabsTypesAndTheOpenedOneGreysInTheAllTab()
        {
            string screen = Section(1);
            Assert.Contains("recyclerOfferView (RecyclerView) 5 items", screen);
            Assert.Contains("picto=svg/campsite_offer title=\"Piazzola nel bosco\"", screen);
            Assert.Contains("picto=svg/meuble_offer title=\"Chalet in legno\"", screen);
            Assert.Contains("recyclerView (RecyclerView) 2 items", Run("page 1"));
            // Opening item 1 of page 2 is what marks that offer as seen; the grey check after
            // going back to page 0 depends on this visit.
            Assert.Contains("activity: OfferActivity", Run("page 2", "tap vRecyclerView 1"));
            screen = Run("back", "page 0");
            Assert.Contains("(grey) media=drawable/logo_58 picto=svg/meuble_offer title=\"Chalet in legno\"", screen);
            // Pull-to-refresh reloads the lists; tab 1 must still hold the same 2 items, and the
            // refresh indicator must have stopped.
            screen = Run("tap swipeRefreshLayoutOffer", "page 1");
            Assert.Contains("recyclerView (RecyclerView) 2 items", screen);
            Assert.DoesNotContain("(refreshing)", screen);
            Assert.Contains("activity: FilterOfferActivity", Run("menu action_filters"));
        }

        [Fact]
        public void OfferSearchNeedsThreeCharactersAndClearingRestoresTheList()
        {
            Section(1);
            // A two-letter query is refused with a dialog, which has to be dismissed before the
            // next query can be typed.
            string screen = Run("query ab", "submit");
            Assert.Contains("dialog: \"Ricerca\" \"Inserisci almeno 3 caratteri.\"", screen);
            screen = Run("dialog positive", "query bosco", "submit");
            Assert.Contains("recyclerOfferView (RecyclerView) 1 items", screen);
            // An emptied query restores all 5 offers without a submit.
            Assert.Contains("recyclerOfferView (RecyclerView) 5 items", Run("query "));
        }

        [Fact]
        public void OfferDetailShowsPhotosAndDescriptionAndLeadsToItsStore()
        {
            Section(1);
            // Item 3 of the list is the campsite pitch, so its detail shows that pitch's photo and
            // its HTML description.
            string screen = Run("tap recyclerOfferView 3");
            Assert.Contains("image=http://media.campingtravelclub.it/baiaverde/piazzola.jpg", screen);
            Assert.Contains("description (WebView) \"Piazzola ombreggiata a due passi dalla spiaggia.\"", screen);
            // The localization menu maps the store of the offer, with its coordinates.
            Assert.Contains("marker \"Camping Baia Verde\" 43.0912,10.5403", Run("menu action_localization"));
            Assert.Contains("activity: StoreActivity", Run("back", "menu action_store"));
            // Home goes to the main screen with the Offers title rather than only stepping back.
            screen = Run("back", "menu home");
            Assert.Contains("activity: MainActivity\ntitle: Offerte", screen);
        }

        [Fact]
        public void StoresListTheCompaniesOfEachTabWithTheirAddress()
        {
            string screen = Section(2);
            Assert.Contains("recyclerView (RecyclerView) 3 items", screen);
            // The first store has both address lines; the second has no address2, so the dump goes
            // straight from address1 to postalcode.
            Assert.Contains("title=\"Camping Baia Verde\" address1=\"Via del Mare 12\" address2=\"Località Rimigliano\" postalcode=\"57027\"", screen);
            Assert.Contains("title=\"Camping Dolomiti Sole\" address1=\"Via Pineta 5\" postalcode=\"39030\"", screen);
            Assert.Contains("recyclerView (RecyclerView) 2 items", Run("page 1"));
            // On page 1, item 1 opens a store whose description starts with its name.
            Assert.Contains("webviewStoreDescription (WebView) \"Camping Dolomiti Sole", Run("tap recyclerView 1"));
        }

        [Fact]
        public void StoreDetailCallsMailsAndGoesBackToTheStores()
        {
            Section(2);
            string screen = Run("tap recyclerView 0");
            Assert.Contains("image=http://media.campingtravelclub.it/baiaverde/ingresso.jpg", screen);
            // This store has two different numbers and an e-mail, so all four entries appear, with
            // the plural offers label.
            Assert.Contains("storeDetailMenu_Offers(Vedi le offerte) storeDetailMenu_Call1(Chiama +39 0565 701234) storeDetailMenu_Call2(Chiama +39 333 1234567) storeDetailMenu_Mail(E-mail)", screen);
            // Call2 sends a dial intent for the second number instead of placing the call.
            Assert.Contains("sent: android.intent.action.DIAL tel:+39 333 1234567", Run("menu storeDetailMenu_Call2"));
            // Mail sends a SEND intent of type message/rfc822 with the store's address in the
            // EMAIL extra.
            Assert.Contains("sent: android.intent.action.SEND type=message/rfc822 android.intent.extra.EMAIL=info@baiaverde.it", Run("menu storeDetailMenu_Mail"));
            Assert.Contains("marker \"Camping Baia Verde\"", Run("menu storeDetailMenu_Map"));
            Assert.Contains("activity: MainActivity\ntitle: Strutture", Run("back", "menu home"));
        }

        [Fact]
        public void StoreDetailHidesEqualOrEmptyContactsAndOpensItsOnlyOffer()
        {
            Section(2);
            string screen = Run("tap recyclerView 1");
            // Store 1 has a single offer, so the label is singular, and it has no usable second
            // number, so no Call2 entry is shown.
            Assert.Contains("storeDetailMenu_Offers(Vedi l'offerta) storeDetailMenu_Call1(Chiama +39 0474 710111) storeDetailMenu_Mail", screen);
            Assert.DoesNotContain("Call2", screen);
            // With only one offer, the offers entry opens that offer's detail directly instead of
            // a list.
            Assert.Contains("\"Per soggiorni di almeno 3 notti.\"", Run("menu storeDetailMenu_Offers"));
            // Two backs leave the offer and the store detail; store 2 has only a second number and
            // no e-mail, so Call2 ends the menu line.
            screen = Run("back", "back", "tap recyclerView 2");
            Assert.Contains("storeDetailMenu_Call2(Chiama +39 340 9876543)\n", screen);
            Assert.DoesNotContain("Mail", screen);
        }

        [Fact]
        public void OffersOfAStoreListTheHandedOverOffers()
        {
            Section(2);
            string screen = Run("tap recyclerView 0", "menu storeDetailMenu_Offers");
            Assert.Contains("activity: OfferOfStoreActivity", screen);
            // The store's offers are listed in the order handed over, each with the domain logo
            // and a picto for its type.
            Assert.Contains("[0] media=drawable/logo_58 picto=svg/picto_dispo_offers title=\"Sconto soci 15%\"", screen);
            Assert.Contains("[1] media=drawable/logo_58 picto=svg/picto_dispo_events title=\"Serata karaoke\"", screen);
            screen = Run("tap recyclerView 0");
            // An offer without photos gets a single slide showing the domain logo.
            Assert.Contains("widget_images_header_top (ViewPager) page 0/1\n    image_slide_item_image (ImageView) image=drawable/logo_58", screen);
            Assert.Contains("\"Valido tutta la stagione.\"", screen);
        }

        [Fact]
        public void WithoutTheDomainsLogoItemsWithoutPhotoShowTheDefaultImages()
        {
            // The domain key becomes 59 and the first company loses its media, so neither logo_58
            // nor that company's photo fits and defaults must be used.
            StartServer(data =>
            {
                data["domaineCle"] = 59;
                data["referentiel"]["societes"][0]["media"] = new JsonArray();
            });
            // The profile key has to match the served key; the finally block puts back 58 so that
            // a failed assertion cannot leave later tests on 59.
            Globals.listProfils[0].domainKey = 59;
            try
            {
                Assert.Contains("media=drawable/defaultThumbnail picto=svg/meuble_offer title=\"Chalet in legno\"", Section(1));
                Assert.Contains("image_slide_item_image (ImageView) image=drawable/defaultDrawable", Run("tap recyclerOfferView 2"));
                // Drawer entries 2 and 3 also fall back to the default thumbnail for items without
                // a photo.
                Assert.Contains("media=drawable/defaultThumbnail title=\"Camping Baia Verde\"", Run("back", "drawer open", "tap left_drawer 2"));
                Assert.Contains("media=drawable/defaultThumbnail", Run("drawer open", "tap left_drawer 3"));
            }
            finally
            {
                Globals.listProfils[0].domainKey = 58;
            }
        }

        [Fact]
        public void MapShowsOneMarkerPerStoreOfTheTabSelection()
        {
            Section(1);
            // The map on tab 1 has one marker for each of that tab's 2 stores.
            string screen = Run("page 1", "menu action_maps");
            Assert.Contains("2 markers", screen);
            Assert.Contains("marker \"Camping Dolomiti Sole\" 46.7031,12.3489", screen);
            // Checking Check 2 in the filter and applying it with the fab narrows page 0 to one
            // store, so the map shows a single marker.
            screen = Run("back", "page 0", "menu action_filter", "check Check 2", "tap fab", "menu action_localisation");
            Assert.Contains("1 markers", screen);
            Assert.Contains("marker \"Camping Lago Azzurro\" 45.5052,10.7325", screen);
            // Searching stores for "verde" and mapping the result gives one marker.
            screen = Run("back", "drawer open", "tap left_drawer 2", "query verde", "submit", "menu buttonMap");
            Assert.Contains("1 markers", screen);
            Assert.Contains("marker \"Camping Baia Verde\"", screen);
        }
    }
}
