using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using CydeLiaStub;
using Pelnerex.Models;
using Xunit;

namespace Tests
{
    // The app's jobs on the device, in process, against a fresh back end on its sample data
    [Collection("CydeLia")]
    public abstract class AppTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own port and storage folder, so no app state or server is shared with
        /// the next test.
        /// </summary>
        protected readonly Device Device = new Device();
        protected IDisposable Server;
        private readonly int port = LibraryFixture.FreePort();
        private readonly string storage = Path.Combine(Path.GetTempPath(), "pelnerex-" + Guid.NewGuid().ToString("N"));

        protected AppTests()
        {
            // The server comes up before the URL is published, so the first request after
            // construction reaches it.
            StartServer();
            Environment.SetEnvironmentVariable("CYDELIA_WS_URL", "http://127.0.0.1:" + port + "/");
            // These key lists are static and outlive a test; without the reset, one test's ticked
            // filters would narrow the next test's lists.
            Globals.OfferUniverseKeys = new List<int>();
            Globals.OfferCategoryKeys = new List<int>();
            Globals.StoreUniverseKeys = new List<int>();
            Globals.StoreCategoryKeys = new List<int>();
        }

        /// <summary>
        /// With no file given, the server serves the sample data copied next to the test binaries.
        /// </summary>
        protected void StartServer(string data = null) => Server = CydeLiaServer.Start(data ?? Path.Combine(AppContext.BaseDirectory, "data.json"), port);

        // Restarts the back end on the sample data changed by the test
        protected void StartServer(Action<JsonNode> change)
        {
            JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            change(data);
            string file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToJsonString());
            // Stop first: the new server binds the same port.
            StopServer();
            StartServer(file);
            File.Delete(file);
        }

        /// <summary>
        /// Nulling the field makes a second stop, or Dispose after a stop, a no-op.
        /// </summary>
        protected void StopServer() { Server?.Dispose(); Server = null; }

        // Starts the app; unless asked for the slideshow, the first run hides it and goes through the splash
        protected string Start(bool online = true, bool slideshow = false)
        {
            Check(Device.Start(storage, online));
            if (!slideshow && Device.Screen().Contains("SlideshowActivity"))
            {
                Run("check hide", "tap button");
            }
            return Device.Screen();
        }

        // Starts the app and opens a section of the drawer (1 offers, 2 stores, 3 news, 4 my account)
        protected string Section(int position)
        {
            Start();
            return Run("drawer open", "tap left_drawer " + position);
        }

        // Runs the commands, fails on a crash, and gives the screen after the last one
        protected string Run(params string[] commands)
        {
            foreach (string c in commands)
            {
                Check(Device.Run(c));
            }
            return Check(Device.Screen());
        }

        private static string Check(string output)
        {
            Assert.DoesNotContain("crash:", output);
            return output;
        }

        public void Dispose()
        {
            StopServer();
            // The folder may never have been created; a missing folder throws
            // DirectoryNotFoundException, an IOException.
            try { Directory.Delete(storage, true); } catch (IOException) { }
        }
    }
}
