using System;
using System.Windows.Forms;

namespace FlexLMNET
{
    public class Util
    {        
        /// <summary>
        /// This method is used to check whether supplied LAC contains only
        /// alphanumeric and/or hyphen characters
        /// </summary>
        /// <param name="LAC">string</param>
        /// <returns>true/false</returns>
        public static bool IsLACNonAlphaNumeric(string LAC)
        {
            bool rc = false;
            // Returns true on the first character that is not a letter, digit or hyphen. An empty
            // string gives false, and null throws.
            char[] arrayChars = LAC.ToCharArray();
            foreach (char curChar in arrayChars)
            {
                if (!Char.IsLetterOrDigit(curChar) && curChar != '-')
                {
                    rc = true;
                    break;
                }
            }

            return rc;
        }

        /// <summary>
        /// This method returns host name as in an Url.
        /// For example: if input is http://host/path/service.dll
        /// then method will return host
        /// </summary>
        /// <param name="gtlURL">Url string</param>
        /// <returns>Host name string</returns>
        private static string ExtractHostNameFromURL(string gtlURL)
        {
            // The first 7 characters are always skipped as the scheme, so a URL shorter than that
            // throws ArgumentOutOfRangeException.
            int indexStart = "http://".Length;
            string hostName = String.Empty;
            char[] endChar = new char[] { ':', '/' };
            int indexEnd = gtlURL.IndexOfAny(endChar, indexStart);
            if (indexEnd != -1)
            {
                hostName = gtlURL.Substring(indexStart,
                                             indexEnd - indexStart);
            }
            return hostName;
        }

        /// <summary>
        /// This method checks whether computer has Internet Connection.
        /// </summary>
        /// <returns>true/false</returns>
        public static bool IsInternetConnected()
        {
            bool isInternetConnected = false;
            // This runs outside the try block, so exceptions from host extraction reach the
            // caller.
            string hostName = ExtractHostNameFromURL(FlexLMNETWrapper.ServerUrl);            
            try
            {
                // Only DNS resolution of the licensing host is tested. Any exception counts as not
                // connected.
                System.Net.IPHostEntry host = 
                    System.Net.Dns.GetHostEntry(hostName);
                System.Net.IPAddress[] address = host.AddressList;
                isInternetConnected = (address.Length > 0);                
            }
            catch (System.Net.Sockets.SocketException)
            {
                isInternetConnected = false;
            }
            catch (ArgumentNullException)
            {
                isInternetConnected = false;
            }
            catch (System.Exception)
            {
                isInternetConnected = false;
            }

            return isInternetConnected;
        }        
    }
}
