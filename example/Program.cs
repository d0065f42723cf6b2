using System;
using FlexLMNET;
using LicenseCommunication;

namespace Example
{
    /// <summary>
    /// A calling application's part: licenses a feature, then asks the activation service directly.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Arguments: feature, regPath, LAC ("" to be asked for it) and "silent" for no UI.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string feature = args[0];
            string regPath = args[1];
            string lac = args.Length > 2 ? args[2] : "";
            bool silent = args.Length > 3 && args[3] == "silent";

            FlexLMNETWrapper wrapper = new FlexLMNETWrapper();
            wrapper.ProductName = "Example";
            wrapper.LM_LicenseInitiateSettings();
            long count = wrapper.LM_LicenseFlowUISilent(feature, regPath, FlexLMNETWrapper.ServerUrl, lac, silent);
            Console.WriteLine("LM_LicenseFlowUISilent: " + count);

            string text;
            ErrorCode code = LicenseHttp.PostLicenseRequest(FlexLMNETWrapper.ServerUrl, lac,
                "DISK_SERIAL_NUM=" + LicenseSettings.GetSerialNumber("C"), out text);
            Console.WriteLine("PostLicenseRequest: " + code + " " + text);
        }
    }
}
