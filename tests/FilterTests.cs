/*
 * Covers the offer and store filter screens, which are opened from "menu Filtra" in drawer
 * sections 1 and 2. Ticks are stored in the static key lists of Globals, which the AppTests
 * constructor empties before each test. Each tab title shows how many items are ticked, and
 * tapping fab applies the filter: the list shrinks and a snackbar gives the number of active
 * filters.
 */
using Pelnerex.Models;
using Xunit;

namespace Tests
{
    public class FilterTests : AppTests
    {
        private string OpenFilter(int section)
        {
            Section(section);
            return Run("menu Filtra");
        }

        [Fact]
        public void OfferFilterTicksUniversesAndCategoriesThenTheOffersShowTheCount()
        {
            string screen = OpenFilter(1);
            Assert.Contains("activity: FilterOfferActivity", screen);
            Assert.Contains("tabs (TabLayout) [Universi (0)] | Categorie (0)", screen);
            Assert.Contains("Check=[ ] AdapterFilter=\"Montagna\"", screen);
            // Ticking universe 1 narrows the category page to that universe's categories, here two
            // of them.
            screen = Run("check Check 1", "page 1");
            Assert.Contains("Universi (1) | [Categorie (0)]", screen);
            Assert.Contains("recyclerList (RecyclerView) 2 items", screen);
            Assert.Contains("filter_name=\"Chalet\"", screen);
            Assert.DoesNotContain("Bungalow", screen);
            // One category is ticked and the universe is then unticked, so the counts swap to 0
            // and 1, as the Globals lists confirm.
            screen = Run("check filter_check 0", "page 0", "check Check 1");
            Assert.Contains("[Universi (0)] | Categorie (1)", screen);
            Assert.Equal(new[] { 1, 0 }, new[] { Globals.OfferCategoryKeys.Count, Globals.OfferUniverseKeys.Count });
            screen = Run("tap fab");
            Assert.Contains("title: Offerte", screen);
            Assert.Contains("recyclerOfferView (RecyclerView) 1 items", screen);
            Assert.Contains("snackbar: \"Filtri attivi: 1\" [Nascondi]", screen);
            // "snack" dismisses the snackbar.
            Assert.DoesNotContain("snackbar:", Run("snack"));
        }

        [Fact]
        public void StoreFilterIsKeptApartFromOffersAndNoFilterLeftMeansNoSnackbar()
        {
            string screen = OpenFilter(2);
            Assert.Contains("activity: FilterStoreActivity", screen);
            screen = Run("check Check 0", "tap fab");
            Assert.Contains("recyclerView (RecyclerView) 1 items", screen);
            Assert.Contains("title=\"Camping Baia Verde\"", screen);
            Assert.Contains("snackbar: \"Filtri attivi: 1\"", screen);
            // The store filter writes neither the offer keys nor the offer rebuild flags.
            Assert.Empty(Globals.OfferUniverseKeys);
            Assert.Equal(Globals.FilterFlags.Aucun, Globals.RebuildOffers);
            screen = Run("menu Filtra");
            Assert.Contains("Check=[x] AdapterFilter=\"Mare\"", screen);
            // Unticking the only universe restores all three stores and removes the snackbar.
            screen = Run("check Check 0", "tap fab");
            Assert.Contains("recyclerView (RecyclerView) 3 items", screen);
            Assert.DoesNotContain("snackbar:", screen);
        }

        // After the filter screen sets All, each tab rebuilds on resume and clears its own bit: all done, Aucun, no more rebuilds
        [Fact]
        public void EveryOfferTabRebuildsOnceAfterAFilter()
        {
            OpenFilter(1);
            Run("check Check 1", "tap fab");
            Assert.Equal(Globals.FilterFlags.Aucun, Globals.RebuildOffers);
            Assert.Contains("recyclerView (RecyclerView) 1 items", Run("page 1"));
            Assert.Contains("vRecyclerView (RecyclerView) 1 items", Run("page 2"));
            // The key list is cleared directly, without the filter screen, so no rebuild flag is
            // set. Page 0 shows 2 items after returning from an offer, while page 2 still shows
            // its filtered single item.
            Globals.OfferUniverseKeys.Clear();
            string screen = Run("page 0", "tap recyclerOfferView 0", "back");
            Assert.Contains("recyclerOfferView (RecyclerView) 2 items", screen);
            Assert.Contains("vRecyclerView (RecyclerView) 1 items", Run("page 2"));
        }
    }
}
