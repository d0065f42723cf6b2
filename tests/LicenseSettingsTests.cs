/*
 * Tests the FlexLMNETWrapper settings and licence flows against the real settings file under the
 * common application data folder, so they rewrite state shared across the machine. Initiate
 * overwrites that file with just a ServerUrl and reloads it, which leaves the static
 * FlexLMNETWrapper.ServerUrl set and no stored licence for the test that follows. The silent-flow
 * test collects trace output through LogCapture to see why each attempt was turned down. The
 * collection attribute stops these tests from running in parallel with other classes in the same
 * collection.
 */
using System;
using System.IO;
using FlexLMNET;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Jobs that share the settings file and FlexLMNETWrapper.ServerUrl; they run one at a time.
    /// </summary>
    [Collection("Settings file")]
    public class LicenseSettingsTests
    {
        private static readonly string SettingsFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Northwind Labs", "Common", "northwind_license.xml");

        private const string RegPath = @"Software\Northwind Labs\Tests\Flow";

        /// <summary>
        /// Writes a settings file with the ServerUrl and no licence, then initiates the settings.
        /// </summary>
        private static FlexLMNETWrapper Initiate(string serverUrl)
        {
            // A first initiation creates the settings file when it is missing, so its folder
            // exists before WriteAllText, which would fail on a missing directory.
            new FlexLMNETWrapper().LM_LicenseInitiateSettings();
            File.WriteAllText(SettingsFile, "<LicenseSettings><ServerUrl>" + serverUrl + "</ServerUrl></LicenseSettings>");
            // The second initiation reads the file just written, which sets the static ServerUrl.
            FlexLMNETWrapper wrapper = new FlexLMNETWrapper();
            wrapper.LM_LicenseInitiateSettings();
            return wrapper;
        }

        [Fact]
        public void InitiateSettingsWritesFileAndReadsServerUrl()
        {
            // The file is deleted first, so the test shows that initiation creates it with
            // defaults.
            if (File.Exists(SettingsFile))
            {
                File.Delete(SettingsFile);
            }
            FlexLMNETWrapper wrapper = new FlexLMNETWrapper();
            wrapper.LM_LicenseInitiateSettings();
            Assert.True(wrapper.isInitialized);
            Assert.True(File.Exists(SettingsFile));

            Initiate("http://localhost:1/gtlws/soap/Fulfill");
            Assert.Equal("http://localhost:1/gtlws/soap/Fulfill", FlexLMNETWrapper.ServerUrl);

            // A value that is not a usable URL falls back to the built-in default endpoint.
            Initiate("not a url");
            Assert.Equal("http://activate.northwind.example:80/gtlws/soap/Fulfill", FlexLMNETWrapper.ServerUrl);
        }

        [Fact]
        public void SilentFlowLogsEachRefusal()
        {
            FlexLMNETWrapper wrapper = Initiate("http://localhost:1/gtlws/soap/Fulfill");
            string url = FlexLMNETWrapper.ServerUrl;
            using (LogCapture log = new LogCapture())
            {
                // Every refusal returns 0, and log.Text keeps growing, so each check looks for a
                // phrase that the earlier calls did not log. The cases are, in order: an empty
                // code, a code with a space, a well-formed code sent to localhost port 1, and a
                // well-formed code sent to a host under the reserved .invalid domain, which never
                // resolves.
                Assert.Equal(0, wrapper.LM_LicenseFlowUISilent("f", RegPath, url, "", true));
                Assert.Contains("No License Authorization Code", log.Text);
                Assert.Equal(0, wrapper.LM_LicenseFlowUISilent("f", RegPath, url, "ABC 123", true));
                Assert.Contains("only letters, digits and hyphens", log.Text);
                Assert.Equal(0, wrapper.LM_LicenseFlowUISilent("f", RegPath, url, "ABC-123", true));
                Assert.Contains("No licence can be issued", log.Text);

                wrapper = Initiate("http://no-such-host.invalid/gtlws/soap/Fulfill");
                Assert.Equal(0, wrapper.LM_LicenseFlowUISilent("f", RegPath, FlexLMNETWrapper.ServerUrl, "ABC-123", true));
                Assert.Contains("cannot be reached", log.Text);
            }
            // These calls run after the capture has been disposed and are checked only for their
            // return value.
            Assert.Equal(0, wrapper.LM_LicenseFlow("f", RegPath, url));
            Assert.Equal(0, new FlexLMNETWrapper().LM_LicenseFlowEnvoke("f"));
        }

        [Fact]
        public void MergeAddsOnlyNewLicenseLines()
        {
            FlexLMNETWrapper wrapper = Initiate("http://localhost:1/gtlws/soap/Fulfill");
            string errStr;
            // The trailing CRLF does not end up in the stored licence, as the read-back below
            // shows.
            Assert.Equal(1, wrapper.LM_MergeRAWLicenseIntoLicenseFile("FEATURE f vendor 1.0 permanent\r\n", out errStr));
            // This input repeats the FEATURE line with a bare LF ending, and the stored result
            // below holds that line once.
            Assert.Equal(2, wrapper.LM_MergeRAWLicenseIntoLicenseFile(
                "FEATURE f vendor 1.0 permanent\nINCREMENT g vendor 1.0 permanent", out errStr));
            // Input that is only whitespace merges nothing and reports the reason in errStr.
            Assert.Equal(0, wrapper.LM_MergeRAWLicenseIntoLicenseFile(" ", out errStr));
            Assert.NotEqual("", errStr);

            // A fresh LicenseSettings reads the file back, which shows that the merge was saved,
            // wrapped in START_LICENSE and END_LICENSE with LF separators.
            LicenseSettings settings = new LicenseSettings();
            settings.InitiateSettings();
            Assert.Equal("START_LICENSE\nFEATURE f vendor 1.0 permanent\nINCREMENT g vendor 1.0 permanent\nEND_LICENSE",
                settings.License);
        }

        [Fact]
        public void CopyLicenseFromFileWrapsItInMarkers()
        {
            // This test does not call Initiate, so the expected value below also shows that the
            // copy replaces whatever licence was stored before.
            LicenseSettings settings = new LicenseSettings();
            settings.InitiateSettings();
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "FEATURE f vendor 1.0 permanent\n");
            Assert.Equal(0, settings.CopyLicenseFromFile(file));
            // A missing source file returns -1, and the read-back below shows that the earlier
            // copy stays in place.
            Assert.Equal(-1, settings.CopyLicenseFromFile(file + ".missing"));

            LicenseSettings copy = new LicenseSettings();
            copy.InitiateSettings();
            Assert.Equal("START_LICENSE\nFEATURE f vendor 1.0 permanent\nEND_LICENSE", copy.License);
        }

        [Fact]
        public void ConnectionCheckResolvesServerUrlHost()
        {
            // localhost resolves while a host under .invalid cannot, so the result follows the
            // host named in the stored ServerUrl.
            Initiate("http://localhost:1/gtlws/soap/Fulfill");
            Assert.True(Util.IsInternetConnected());
            Initiate("http://no-such-host.invalid/gtlws/soap/Fulfill");
            Assert.False(Util.IsInternetConnected());
        }
    }
}
