using Xunit;

namespace Tests
{
    public class StartTests : AppTests
    {
        [Fact]
        public void FirstRunShowsTheSlideshowThenTheSplashSyncsToTheMainScreen()
        {
            string screen = Start(slideshow: true);
            Assert.Contains("activity: SlideshowActivity", screen);
            screen = Run("check hide", "tap button");
            Assert.Contains("activity: MainActivity", screen);
            Assert.Contains("SplashActivity", string.Join("\n", Device.Frames));
        }
    }
}
