using System;
using System.Runtime.InteropServices;

namespace FlexLMNET
{
    /// <summary>
    /// IFlexLMNETWrapper interface
    /// </summary>
    [GuidAttribute("1D63DC33-0FE8-40b0-8D4F-FAD6B77EFC79")]
    public interface IFlexLMNETWrapper
    {        
        /// <summary>
        /// This method calls LM_LicenseFulfill call of FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <param name="gtlURL">URL of the GetLicense service</param>
        /// <param name="lac">License Authorization code</param>
        /// <param name="errStr">Internal error string</param>
        /// <returns>fulfilled license record count i.e. 0 or 1. Also, if this
        /// value is zero, then errStr parameter can be examined to determine 
        /// the cause of failure.</returns>
        long LM_LicenseFulfill(string featureName, string regPath, 
            string gtlURL, string lac, out string errStr);

        /// <summary>
        /// This method calls overload LM_LicenseFulfill call 
        /// of FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <param name="gtlURL">URL of the GetLicense service</param>
        /// <param name="errStr">Internal error string</param>
        /// <returns>fulfilled license record count i.e. 0 or 1. Also, if this
        /// value is zero, then errStr parameter can be examined to determine 
        /// the cause of failure.</returns>
        long LM_LicenseFulfill(string featureName,string regPath, 
            string gtlURL, out string errStr);

        /// <summary>
        /// This method calls LM_LicenseCheckout call 
        /// of FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_LicenseCheckout(string featureName, string regPath);

        /// <summary>
        /// This method calls LM_LicenseCheckin call of FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_LicenseCheckin(string featureName, string regPath);

        /// <summary>
        /// This method calls LM_LicenseRemove call
        /// of FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_LicenseRemove(string featureName, string regPath);

        /// <summary>
        /// This method calls LM_MapErrToString call of FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="errCode">Error code</param>
        /// <param name="errString">Corresponding error string</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_MapErrToString(long errCode, out string errString);

        /// <summary>
        /// This method calls LM_GetResString call of FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="resKey">Unique resource key</param>
        /// <param name="resValue">Corresponding resource value</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_GetResString(string resKey, out string resValue);

        /// <summary>
        /// This method calls LM_LicenseIsExist call of 
        /// FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <returns>true/false</returns>
        bool LM_LicenseIsExist(string featureName, string regPath);

        /// <summary>
        /// This method calls LM_LicenseIsExistAndValid call of 
        /// FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_LicenseIsExistAndValid(string featureName, string regPath);
        
        /// <summary>
        /// This method calls LM_LicenseGetStartDate call of 
        /// FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <param name="startDate">License Start Date</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_LicenseGetStartDate(string featureName, string regPath, 
            out string startDate);

        /// <summary>
        /// This method calls LM_LicenseGetEndDate call of 
        /// FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <param name="endDate">License End Date</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_LicenseGetEndDate(string featureName, string regPath, 
            out string endDate);

        /// <summary>
        /// This method calls LM_LicenseGetLicenseNumber call of 
        /// FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <param name="licNumStr">License Number</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_LicenseGetLicenseNumber(string featureName, string regPath, 
            out string licNumStr);

        /// <summary>
        /// This method calls LM_LicenseGetMACAddress call of 
        /// FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <param name="macAddr">MAC Address</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_LicenseGetMACAddress(string featureName, string regPath, 
            out string macAddr);

        /// <summary>
        /// This method calls LM_WriteRegistry call of 
        /// FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="filePath">License File Path</param>
        /// <param name="regPath">Registry Path</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_WriteRegistry(string filePath, string regPath);
        
        /// <summary>
        /// This method calls LM_InstallDemoLicense call of 
        /// FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_InstallDemoLicense(string featureName, string regPath);
        
        /// <summary>
        /// This method calls LM_LicenseIsTrial call of 
        /// FlexLMCOMServerMgr class
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <returns>true/false</returns>
        bool LM_LicenseIsTrial(string featureName, string regPath);

        /// <summary>
        /// This method is used to validate any existing license.
        /// If unsuccessful, the method will automatically fulfill
        /// a new license from server URL and store it in registry
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <param name="gtlURL">Url of GetLicense service</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_LicenseFlow(string featureName, string regPath, 
            string gtlURL);

        /// <summary>
        /// This method is used to validate any existing license.
        /// If unsuccessful, the method will automatically fulfill
        /// a new license from server URL and store it in registry.
        /// Also, this method pops up a dialog to take LAC interactively
        /// if LAC is not supplied
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <param name="gtlURL">Url of GetLicense service</param>
        /// <param name="lac">Authorization code to use to fulfill 
        /// an evaluation license</param>
        /// <param name="isSilent">This is a hint whether the caller needs
        /// a silent call which presents messages as messagesboxes or not</param>
        /// <returns>License record count i.e. 0 or 1</returns>
        long LM_LicenseFlowUISilent(string featureName, string regPath,
             string gtlURL, string lac, bool isSilent);

        /// <summary>
        /// This method determines whether the license has been expired or not
        /// and returns the number of days remaining in numDays parameter
        /// </summary>
        /// <param name="featureName">Name of the feature</param>
        /// <param name="regPath">Path to registry location
        /// where license is to be written</param>
        /// <param name="numDays">Remaining days</param>
        /// <returns>true if license has expired,otherwise false</returns>
        bool LM_LicenseIsExpired(string featureName, string regPath,out int numDays);

        /// <summary>
        /// This method determines whether the component has been initialized or not
        /// </summary>     
        bool isInitialized { get; }

        /// <summary>
        /// This method is used to set the product name.
        /// </summary>     
        string ProductName { get; set;}

        /// <summary>
        /// This method is used to get the LicensingWf lib version
        /// </summary>
        /// <param name="featureName">Product Feature</param>
        /// <param name="version">Version</param>
        /// <returns>>License record count i.e. 0 or 1</returns>
        long LM_LicenseGetVersion(string featureName, out string version);

        /// <summary>
        /// This method is used to trigger a license fulfilment by using
        /// the previously stored product feature
        /// </summary>
        /// <param name="featureName">Product Feature</param>
        long LM_LicenseFlowEnvoke(string featureName);

        /// <summary>
        /// This method is used to initialize sensitive settings
        /// </summary>
        void LM_LicenseInitiateSettings();

        /// <summary>
        /// This method is used to merge a raw activation into the existing
        /// license file.
        /// </summary>
        /// <param name="newRawLicense">The raw activation</param>
        /// <param name="errStr">The error string</param>
        /// <returns>total license rercord count</returns>
        long LM_MergeRAWLicenseIntoLicenseFile(string newRawLicense, out string errStr);
    }
}
