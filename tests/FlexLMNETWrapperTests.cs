/*
 * Tests drive FlexLMNETWrapper against the engine it forwards to, which stores licence text in the
 * current user's registry but issues and verifies no licence. The first test stores a licence
 * file, finds and removes it by feature name, and expects every call that issues or verifies a
 * licence to refuse. The others check the error text, the version, the LAC character rule and the
 * logged serial number lookup.
 */
using System;
using System.IO;
using FlexLMNET;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Jobs of FlexLMNETWrapper that don't touch the settings file.
    /// </summary>
    public class FlexLMNETWrapperTests
    {
        [Fact]
        public void StoredLicenseIsFoundAndRemovedButPassesNoCheck()
        {
            // A fresh key name per run keeps runs from seeing each other's stored licences.
            string regPath = @"Software\Northwind Labs\Tests\" + Guid.NewGuid().ToString("N");
            string file = Path.GetTempFileName();
            // FindLicense matches a line whose first word is FEATURE or INCREMENT and whose second
            // word is the feature, so "f" matches here but "vendor", the third word, does not.
            File.WriteAllText(file, "SERVER this_host ANY\nINCREMENT f vendor 1.0 permanent uncounted\n");
            FlexLMNETWrapper wrapper = new FlexLMNETWrapper();
            string text;
            int days;

            // Reading the missing file throws, so 0 comes back before the registry is touched.
            Assert.Equal(0, wrapper.LM_WriteRegistry(file + ".missing", regPath));
            Assert.Equal(1, wrapper.LM_WriteRegistry(file, regPath));
            Assert.True(wrapper.LM_LicenseIsExist("f", regPath));
            Assert.False(wrapper.LM_LicenseIsExist("vendor", regPath));

            Assert.Equal(0, wrapper.LM_LicenseFulfill("f", regPath, "http://localhost:1/", "ABC-123", out text));
            Assert.NotEqual("", text);
            Assert.Equal(0, wrapper.LM_LicenseFulfill("f", regPath, "http://localhost:1/", out text));
            Assert.Equal(0, wrapper.LM_LicenseCheckout("f", regPath));
            Assert.Equal(0, wrapper.LM_LicenseCheckin("f", regPath));
            Assert.Equal(0, wrapper.LM_LicenseIsExistAndValid("f", regPath));
            Assert.False(wrapper.LM_LicenseIsTrial("f", regPath));
            // The empty end date makes LM_LicenseGetEndDate return 0, so the license counts as
            // expired and days keeps its initial 0.
            Assert.True(wrapper.LM_LicenseIsExpired("f", regPath, out days));
            Assert.Equal(0, days);
            Assert.Equal(0, wrapper.LM_LicenseGetEndDate("f", regPath, out text));
            Assert.Equal("", text);
            Assert.Equal(0, wrapper.LM_InstallDemoLicense("f", regPath));

            Assert.Equal(1, wrapper.LM_LicenseRemove("f", regPath));
            Assert.False(wrapper.LM_LicenseIsExist("f", regPath));
            // The value was deleted at 900, so nothing matches and remove returns 0.
            Assert.Equal(0, wrapper.LM_LicenseRemove("f", regPath));
            Registry.CurrentUser.DeleteSubKeyTree(regPath);
        }

        [Fact]
        public void ErrorStringsAndVersion()
        {
            FlexLMNETWrapper wrapper = new FlexLMNETWrapper();
            string text;
            Assert.Equal(1, wrapper.LM_MapErrToString(-15, out text));
            Assert.Contains("-15", text);
            Assert.Equal(0, wrapper.LM_GetResString("key", out text));
            Assert.Equal("", text);
            Assert.Equal(1, wrapper.LM_LicenseGetVersion("f", out text));
            Assert.Equal(typeof(FlexLMNETWrapper).Assembly.GetName().Version.ToString(), text);
        }

        [Fact]
        public void LacRuleAllowsLettersDigitsAndHyphens()
        {
            Assert.False(Util.IsLACNonAlphaNumeric("ABC-123"));
            // An empty LAC passes this rule; LM_LicenseFlowUISilent rejects emptiness first.
            Assert.False(Util.IsLACNonAlphaNumeric(""));
            Assert.True(Util.IsLACNonAlphaNumeric("ABC_123"));
        }

        [Fact]
        public void SerialNumberWithoutWmiIsEmptyAndLogged()
        {
            using (LogCapture log = new LogCapture())
            {
                Assert.Equal("", LicenseSettings.GetSerialNumber("C"));
                Assert.Contains("Failed to get serial number", log.Text);
            }
        }
    }
}
