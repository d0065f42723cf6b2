using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using FlexLMCOMServer;

namespace FlexLMNET
{
    /// <summary>
    /// FlexLMNETWrapper class: licenses an application through
    /// the FlexLMCOMServerMgr class and the LicenseSettings file
    /// </summary>
    public class FlexLMNETWrapper : IFlexLMNETWrapper
    {
        /// <summary>
        /// The license settings shared by all wrappers
        /// </summary>
        private static LicenseSettings settings = new LicenseSettings();

        private FlexLMCOMServerMgr serverMgr = new FlexLMCOMServerMgr();
        private bool initialized;
        private string lastRegPath;
        private string lastGtlURL;

        /// <summary>
        /// Writes a line to the trace log
        /// </summary>
        /// <param name="message">Line to write</param>
        public static void LogEvent(string message)
        {
            Trace.WriteLine(message);
        }

        /// <summary>
        /// URL of the GetLicense service, as kept in the license settings
        /// </summary>
        public static string ServerUrl
        {
            get
            {
                return settings.ServerUrl;
            }
        }

        /// <summary>
        /// This method determines whether the component has been initialized or not
        /// </summary>
        public bool isInitialized
        {
            get
            {
                return initialized;
            }
        }

        /// <summary>
        /// This method is used to set the product name.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// This method is used to initialize sensitive settings
        /// </summary>
        public void LM_LicenseInitiateSettings()
        {
            initialized = settings.InitiateSettings();
        }

        /// <summary>
        /// This method calls LM_LicenseFulfill call of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_LicenseFulfill(string featureName, string regPath,
            string gtlURL, string lac, out string errStr)
        {
            return serverMgr.LM_LicenseFulfill(featureName, regPath, gtlURL, lac, out errStr);
        }

        /// <summary>
        /// This method calls overload LM_LicenseFulfill call
        /// of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_LicenseFulfill(string featureName, string regPath,
            string gtlURL, out string errStr)
        {
            return serverMgr.LM_LicenseFulfill(featureName, regPath, gtlURL, out errStr);
        }

        /// <summary>
        /// This method calls LM_LicenseCheckout call of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_LicenseCheckout(string featureName, string regPath)
        {
            return serverMgr.LM_LicenseCheckout(featureName, regPath);
        }

        /// <summary>
        /// This method calls LM_LicenseCheckin call of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_LicenseCheckin(string featureName, string regPath)
        {
            return serverMgr.LM_LicenseCheckin(featureName, regPath);
        }

        /// <summary>
        /// This method calls LM_LicenseRemove call of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_LicenseRemove(string featureName, string regPath)
        {
            return serverMgr.LM_LicenseRemove(featureName, regPath);
        }

        /// <summary>
        /// This method calls LM_MapErrToString call of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_MapErrToString(long errCode, out string errString)
        {
            return serverMgr.LM_MapErrToString(errCode, out errString);
        }

        /// <summary>
        /// This method calls LM_GetResString call of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_GetResString(string resKey, out string resValue)
        {
            return serverMgr.LM_GetResString(resKey, out resValue);
        }

        /// <summary>
        /// This method calls LM_LicenseIsExist call of FlexLMCOMServerMgr class
        /// </summary>
        public bool LM_LicenseIsExist(string featureName, string regPath)
        {
            return serverMgr.LM_LicenseIsExist(featureName, regPath);
        }

        /// <summary>
        /// This method calls LM_LicenseIsExistAndValid call of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_LicenseIsExistAndValid(string featureName, string regPath)
        {
            return serverMgr.LM_LicenseIsExistAndValid(featureName, regPath);
        }

        /// <summary>
        /// This method calls LM_LicenseGetStartDate call of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_LicenseGetStartDate(string featureName, string regPath,
            out string startDate)
        {
            return serverMgr.LM_LicenseGetStartDate(featureName, regPath, out startDate);
        }

        /// <summary>
        /// This method calls LM_LicenseGetEndDate call of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_LicenseGetEndDate(string featureName, string regPath,
            out string endDate)
        {
            return serverMgr.LM_LicenseGetEndDate(featureName, regPath, out endDate);
        }

        /// <summary>
        /// This method calls LM_LicenseGetLicenseNumber call of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_LicenseGetLicenseNumber(string featureName, string regPath,
            out string licNumStr)
        {
            return serverMgr.LM_LicenseGetLicenseNumber(featureName, regPath, out licNumStr);
        }

        /// <summary>
        /// This method calls LM_LicenseGetMACAddress call of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_LicenseGetMACAddress(string featureName, string regPath,
            out string macAddr)
        {
            return serverMgr.LM_LicenseGetMACAddress(featureName, regPath, out macAddr);
        }

        /// <summary>
        /// This method calls LM_WriteRegistry call of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_WriteRegistry(string filePath, string regPath)
        {
            return serverMgr.LM_WriteRegistry(filePath, regPath);
        }

        /// <summary>
        /// This method calls LM_InstallDemoLicense call of FlexLMCOMServerMgr class
        /// </summary>
        public long LM_InstallDemoLicense(string featureName, string regPath)
        {
            return serverMgr.LM_InstallDemoLicense(featureName, regPath);
        }

        /// <summary>
        /// This method calls LM_LicenseIsTrial call of FlexLMCOMServerMgr class
        /// </summary>
        public bool LM_LicenseIsTrial(string featureName, string regPath)
        {
            return serverMgr.LM_LicenseIsTrial(featureName, regPath);
        }

        /// <summary>
        /// Validates any existing license, else fulfills a new one without LAC.
        /// Failures go to the log.
        /// </summary>
        /// <returns>License record count i.e. 0 or 1</returns>
        public long LM_LicenseFlow(string featureName, string regPath,
            string gtlURL)
        {
            lastRegPath = regPath;
            lastGtlURL = gtlURL;
            if (LM_LicenseIsExistAndValid(featureName, regPath) == 1)
            {
                return 1;
            }
            string errStr;
            long count = LM_LicenseFulfill(featureName, regPath, gtlURL, out errStr);
            if (count == 0)
            {
                LogEvent(errStr);
            }
            return count;
        }

        /// <summary>
        /// Validates any existing license, else takes a LAC (from a dialog unless
        /// supplied or silent), checks it and the connection and fulfills a new license.
        /// Failures go to the log and, unless silent, to a message box.
        /// </summary>
        /// <returns>License record count i.e. 0 or 1</returns>
        public long LM_LicenseFlowUISilent(string featureName, string regPath,
             string gtlURL, string lac, bool isSilent)
        {
            lastRegPath = regPath;
            lastGtlURL = gtlURL;
            if (LM_LicenseIsExistAndValid(featureName, regPath) == 1)
            {
                return 1;
            }
            if (String.IsNullOrEmpty(lac) && !isSilent)
            {
                lac = Interaction.InputBox("Please enter the License Authorization Code",
                    ProductName, "", -1, -1);
            }

            string errStr;
            if (String.IsNullOrEmpty(lac))
            {
                errStr = "No License Authorization Code was entered.";
            }
            else if (Util.IsLACNonAlphaNumeric(lac))
            {
                errStr = "The License Authorization Code may hold only letters, digits and hyphens.";
            }
            else if (!Util.IsInternetConnected())
            {
                errStr = "The licensing server " + ServerUrl + " cannot be reached.";
            }
            else
            {
                long count = LM_LicenseFulfill(featureName, regPath, gtlURL, lac, out errStr);
                if (count != 0)
                {
                    return count;
                }
            }

            LogEvent(errStr);
            if (!isSilent)
            {
                MessageBox.Show(errStr, ProductName);
            }
            return 0;
        }

        /// <summary>
        /// This method determines whether the license has been expired or not
        /// and returns the number of days remaining in numDays parameter
        /// </summary>
        /// <returns>true if license has expired or has no end date, otherwise false</returns>
        public bool LM_LicenseIsExpired(string featureName, string regPath, out int numDays)
        {
            numDays = 0;
            string endDate;
            DateTime end;
            if (LM_LicenseGetEndDate(featureName, regPath, out endDate) == 0 ||
                !DateTime.TryParse(endDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out end))
            {
                return true;
            }
            numDays = (end.Date - DateTime.Today).Days;
            return numDays < 0;
        }

        /// <summary>
        /// This method is used to get the LicensingWf lib version
        /// </summary>
        /// <returns>1</returns>
        public long LM_LicenseGetVersion(string featureName, out string version)
        {
            version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            return 1;
        }

        /// <summary>
        /// Runs the license flow again, not silent, with the registry path and
        /// URL of the last flow call
        /// </summary>
        /// <returns>License record count i.e. 0 or 1</returns>
        public long LM_LicenseFlowEnvoke(string featureName)
        {
            if (lastRegPath == null)
            {
                return 0;
            }
            return LM_LicenseFlowUISilent(featureName, lastRegPath, lastGtlURL, "", false);
        }

        /// <summary>
        /// This method is used to merge a raw activation into the existing
        /// license file.
        /// </summary>
        /// <returns>total license record count, 0 on failure</returns>
        public long LM_MergeRAWLicenseIntoLicenseFile(string newRawLicense, out string errStr)
        {
            errStr = "";
            if (String.IsNullOrWhiteSpace(newRawLicense))
            {
                errStr = "The raw license is empty.";
                return 0;
            }
            int count = settings.MergeRawLicense(newRawLicense);
            if (count < 0)
            {
                errStr = "Failed to write the license file " + settings.LS_Xmlpath;
                return 0;
            }
            return count;
        }
    }
}
