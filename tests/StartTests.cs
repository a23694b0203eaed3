/*
 * Exercises app start-up: the slideshow, the splash sync into the main screen, behaviour offline
 * or with the server stopped, and the rebuild of a local SQLite database whose stored schema
 * version differs. Start launches the app with slideshow and online flags and returns the last
 * screen dump, while Device.Frames keeps earlier dumps such as the splash.
 */
using AppsCydeLia.Db;
using AppsCydeLia.Models;
using Pelnerex.Models;
using SQLite;
using Xunit;

namespace Tests
{
    public class StartTests : AppTests
    {
        /// <summary>
        /// Start of the no-network dialog dump, shared by the offline checks.
        /// </summary>
        const string NoNetwork = "dialog: \"Nessuna rete\"";

        [Fact]
        public void SlideshowShowsFourSlidesAndComesBackUnlessHidden()
        {
            string screen = Start(slideshow: true);
            Assert.Contains("widget_slideshow (ViewPager) page 0/4", screen);
            Assert.Contains("widget_expire (CirclePageIndicator) CurrentPage=0", screen);
            Assert.Contains("hide (CheckBox) [ ] \"Non mostrare più\"", screen);
            Assert.Contains("button (Button) \"Continua\"", screen);
            Assert.Contains("CurrentPage=3", Run("page 3"));
            Assert.Contains("activity: MainActivity", Run("tap button"));
            // With the hide box left unchecked, the next start shows the slideshow again.
            Assert.Contains("activity: SlideshowActivity", Start(slideshow: true));
        }

        [Fact]
        public void SplashShowsTheVersionSyncsAndOpensTheMainScreenWithItsDrawer()
        {
            string screen = Start();
            // The splash has gone by the time Start returns, so its frame is looked up among the
            // recorded frames.
            string splash = Device.Frames.Find(f => f.StartsWith("activity: SplashActivity"));
            Assert.Contains("updatingData (TextView) \"Aggiornamento dei dati in corso...\\nv1.0\"", splash);
            Assert.Contains("title=\"Offerte\" count=\"5\"", screen);
            Assert.Contains("left_drawer (ListView) 5 items", Run("drawer open"));
        }

        [Fact]
        public void SecondStartSkipsTheSlideshow()
        {
            Start();
            // Clearing the frames leaves only the second start's frames for the checks below.
            Device.Frames.Clear();
            Assert.Contains("activity: MainActivity", Start(slideshow: true));
            string frames = string.Join("\n", Device.Frames);
            Assert.Contains("activity: SplashActivity", frames);
            Assert.DoesNotContain("SlideshowActivity", frames);
        }

        [Fact]
        public void OfflineOrWithoutBackEndTheAppStillReachesTheMainScreen()
        {
            // Offline, a no-network dialog covers the first screen; accepting it continues to the
            // main screen.
            string screen = Start(online: false);
            Assert.Contains("activity: SlideshowActivity", screen);
            Assert.Contains(NoNetwork, screen);
            Assert.Contains("activity: MainActivity", Run("dialog positive"));
            screen = Start(online: false, slideshow: true);
            // With slideshow set and no network, the app stops on StartActivity, and after the
            // dialog the main screen counts 0 offers.
            Assert.Contains("activity: StartActivity", screen);
            Assert.Contains(NoNetwork, screen);
            Assert.Contains("title=\"Offerte\" count=\"0\"", Run("dialog positive"));
            // With the network on but the server stopped, start reaches the main screen with no
            // dialog at all.
            StopServer();
            screen = Start(slideshow: true);
            Assert.Contains("activity: MainActivity", screen);
            Assert.DoesNotContain("dialog:", screen);
        }

        [Fact]
        public void SplashRebuildsAnOldSchemaAndKeepsTheSettings()
        {
            Start();
            using (var c = new SQLiteConnection(Pelnerex.Helpers.FileAccessHelper.GetLocalFilePath("AAiS.db3")))
            {
                // A stored schema version above the app's value makes the splash rebuild the
                // database; the login written here must survive that rebuild.
                c.Update(new Config { id = 1, bddSchemaVersion = Globals.bddVersion + 1 });
                c.Execute("update Parametres set login = 'mario'");
            }
            Assert.Contains("title=\"Offerte\" count=\"5\"", Start(slideshow: true));
            DBSqlite db = DBSqlite.GetInstance();
            Assert.Equal(Globals.bddVersion, db.GetConfig(1).config.bddSchemaVersion);
            Assert.Equal("mario", db.GetParametres(0).parametres.login);
            // The hideSlide setting must also be kept through the rebuild.
            Assert.True(db.GetParametres(0).parametres.hideSlide);
        }
    }
}
