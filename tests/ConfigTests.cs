/*
 * Checks how Config loads, prompts, saves and asks again. Console.In is swapped for a
 * StringReader, and Dispose puts the original back. Settings keeps ToString from its first blank
 * line on, so only the settings listing is compared.
 */
using System;
using System.IO;
using JallaLin;
using Xunit;

namespace Tests
{
    public class ConfigTests : IDisposable
    {
        string dir = TestFiles.Folder();
        TextReader stdin = Console.In;

        public void Dispose()
        {
            Console.SetIn(stdin);
        }

        static string Settings(Config config)
        {
            string text = config.ToString();
            return text.Substring(text.IndexOf("\n\n"));
        }

        [Fact]
        public void ConfigLoadsAsksSavesAndReads()
        {
            // A "?" value is asked for on the console. The blank first line is expected to be
            // passed over, so bob is taken.
            Console.SetIn(new StringReader("\nbob\n"));
            Config config = new Config(TestFiles.Write(dir, "app.cfg",
                "# settings", "", "Port | 8080  # web", "user | ?", "bare", "ports | 1, 2 ,3", "names | a;b"));
            Assert.Equal("bob", config.GetStr("user"));
            // "Port" is read as "port" and "# web" is dropped. "bare" has no value, and neither it
            // nor the comment line appears in the listing.
            Assert.Equal(8080, config.GetInt("port"));
            Assert.True(config.Has("bare"));
            Assert.Null(config.GetStr("bare"));
            Assert.Equal(new[] { 1, 2, 3 }, config.GetIntArray("ports", ','));
            Assert.Equal(new[] { "a", "b" }, config.GetStrArray("names", ';'));
            Assert.Equal("\n\n  port\t= 8080\n  user\t= bob\n  ports\t= 1, 2 ,3\n  names\t= a;b", Settings(config));

            config.Set("port", "9090");
            // Set on an existing key moves it to the end of the listing.
            Assert.EndsWith("names\t= a;b\n  port\t= 9090", config.ToString());
            string saved = Path.Combine(dir, "saved.cfg");
            config.SaveAs(saved);
            Assert.Equal(Settings(config), Settings(new Config(saved)));

            Exception e = Assert.Throws<Exception>(() => config.GetStr("missing"));
            Assert.Equal("no config for: missing", e.Message);
        }

        [Fact]
        public void EnsureAsksUntilValid()
        {
            Config config = new Config();
            config.Set("mode", "fast");
            config.Set("count", "many");
            // "fast" and "many" are invalid, so each is asked for again. "quick" is rejected and
            // "slow" accepted; "ten" is rejected and 12 accepted. Both answers are stored back.
            Console.SetIn(new StringReader("quick\nslow\nten\n12\n"));
            Assert.Equal("slow", config.EnsureStr("mode", new[] { "slow", "normal" }));
            Assert.Equal(12, config.EnsureInt("count"));
            Assert.Equal("slow", config.GetStr("mode"));
            Assert.Equal("12", config.GetStr("count"));

            Config bare = new Config(TestFiles.Write(dir, "bare.cfg", "speed"));
            Console.SetIn(new StringReader("normal\n"));
            Assert.Equal("normal", bare.EnsureStr("speed", new[] { "slow", "normal" }));
        }
    }
}
