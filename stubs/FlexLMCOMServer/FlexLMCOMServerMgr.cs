// Stand-in for FlexLMCOMServerMgr of the native FlexLMCOMServer COM library, which can't be had here.
// The real one is a licensing engine that holds the vendor's keys. This one has none: it keeps
// licence text in the registry at regPath, but verifies no licence, so every check that would
// need one refuses.
using System;
using System.IO;
using Microsoft.Win32;

namespace FlexLMCOMServer
{
    /// <summary>
    /// Licensing engine stand-in: stores licence text, issues and verifies none.
    /// </summary>
    public class FlexLMCOMServerMgr
    {
        private const string NoLicense =
            "No licence can be issued or verified here: this licensing engine holds no vendor keys.";

        /// <summary>
        /// Refuses: no licence can be issued here.
        /// </summary>
        /// <returns>0</returns>
        public long LM_LicenseFulfill(string featureName, string regPath,
            string gtlURL, string lac, out string errStr)
        {
            errStr = NoLicense;
            return 0;
        }

        /// <summary>
        /// Refuses: no licence can be issued here.
        /// </summary>
        /// <returns>0</returns>
        public long LM_LicenseFulfill(string featureName, string regPath,
            string gtlURL, out string errStr)
        {
            errStr = NoLicense;
            return 0;
        }

        /// <summary>
        /// Refuses: no licence can be verified here.
        /// </summary>
        /// <returns>0</returns>
        public long LM_LicenseCheckout(string featureName, string regPath)
        {
            return 0;
        }

        /// <summary>
        /// Refuses: no licence can be verified here.
        /// </summary>
        /// <returns>0</returns>
        public long LM_LicenseCheckin(string featureName, string regPath)
        {
            return 0;
        }

        /// <summary>
        /// Deletes the stored licence text that holds the feature.
        /// </summary>
        /// <returns>1 when there was one, else 0</returns>
        public long LM_LicenseRemove(string featureName, string regPath)
        {
            string name = FindLicense(featureName, regPath);
            if (name == null)
            {
                return 0;
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regPath, true))
            {
                key.DeleteValue(name);
            }
            return 1;
        }

        /// <summary>
        /// Names the error code; the real message table is not here.
        /// </summary>
        /// <returns>1</returns>
        public long LM_MapErrToString(long errCode, out string errString)
        {
            errString = "Licensing error " + errCode;
            return 1;
        }

        /// <summary>
        /// The real resources are not here.
        /// </summary>
        /// <returns>0, and an empty resValue</returns>
        public long LM_GetResString(string resKey, out string resValue)
        {
            resValue = "";
            return 0;
        }

        /// <summary>
        /// Tells whether the stored licence text has a FEATURE or INCREMENT line for the feature.
        /// </summary>
        /// <returns>true/false</returns>
        public bool LM_LicenseIsExist(string featureName, string regPath)
        {
            return FindLicense(featureName, regPath) != null;
        }

        /// <summary>
        /// Refuses: no licence can be verified here.
        /// </summary>
        /// <returns>0</returns>
        public long LM_LicenseIsExistAndValid(string featureName, string regPath)
        {
            return 0;
        }

        /// <summary>
        /// Refuses: no licence can be verified here.
        /// </summary>
        /// <returns>0, and an empty startDate</returns>
        public long LM_LicenseGetStartDate(string featureName, string regPath,
            out string startDate)
        {
            startDate = "";
            return 0;
        }

        /// <summary>
        /// Refuses: no licence can be verified here.
        /// </summary>
        /// <returns>0, and an empty endDate</returns>
        public long LM_LicenseGetEndDate(string featureName, string regPath,
            out string endDate)
        {
            endDate = "";
            return 0;
        }

        /// <summary>
        /// Refuses: no licence can be verified here.
        /// </summary>
        /// <returns>0, and an empty licNumStr</returns>
        public long LM_LicenseGetLicenseNumber(string featureName, string regPath,
            out string licNumStr)
        {
            licNumStr = "";
            return 0;
        }

        /// <summary>
        /// Refuses: no licence can be verified here.
        /// </summary>
        /// <returns>0, and an empty macAddr</returns>
        public long LM_LicenseGetMACAddress(string featureName, string regPath,
            out string macAddr)
        {
            macAddr = "";
            return 0;
        }

        /// <summary>
        /// Stores the text of the licence file in the registry at regPath, under the file's name.
        /// </summary>
        /// <returns>1, or 0 when the file can't be read</returns>
        public long LM_WriteRegistry(string filePath, string regPath)
        {
            string text;
            try
            {
                text = File.ReadAllText(filePath);
            }
            catch (Exception)
            {
                return 0;
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(regPath))
            {
                key.SetValue(Path.GetFileName(filePath), text);
            }
            return 1;
        }

        /// <summary>
        /// Refuses: no licence can be issued here.
        /// </summary>
        /// <returns>0</returns>
        public long LM_InstallDemoLicense(string featureName, string regPath)
        {
            return 0;
        }

        /// <summary>
        /// Refuses: no licence can be verified here.
        /// </summary>
        /// <returns>false</returns>
        public bool LM_LicenseIsTrial(string featureName, string regPath)
        {
            return false;
        }

        /// <summary>
        /// Finds the stored licence text with a FEATURE or INCREMENT line for the feature.
        /// </summary>
        /// <returns>Name of the registry value holding it, null when there is none</returns>
        private static string FindLicense(string featureName, string regPath)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regPath))
            {
                if (key == null)
                {
                    return null;
                }
                foreach (string name in key.GetValueNames())
                {
                    foreach (string line in Convert.ToString(key.GetValue(name)).Split('\n'))
                    {
                        string[] words = line.Split(new char[] { ' ', '\t', '\r' },
                            StringSplitOptions.RemoveEmptyEntries);
                        if (words.Length > 1 && (words[0] == "FEATURE" || words[0] == "INCREMENT")
                            && words[1] == featureName)
                        {
                            return name;
                        }
                    }
                }
            }
            return null;
        }
    }
}
