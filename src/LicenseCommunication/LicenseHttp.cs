using System;
using System.Xml;
using System.Text;

using FlexLMCOMServer;

namespace LicenseCommunication
{
	public class LicenseHttp	
	{
		public LicenseHttp()
		{
		}

		/// <summary>
		/// This is a fixed fulfillRequest envelope; ComposeSoapRequest replaces the nodelock and id
		/// values before it is sent.
		/// </summary>
		public static string SoapRequestTemplate
		{
            //!!! Node lock must be the first child node of fulfillRequest.
			get
			{
				//contruct a soap query
				string srq = 
					"<?xml version=\"1.0\" encoding=\"UTF-8\"?>"+
					"<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" "+
					"xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" "+
					"xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" "+
					"xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" "+
					"xmlns:tns=\"http://schema.macrovision.com/flexnet/publisher/fulfill/\">"+
					"\t<SOAP-ENV:Body SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" id=\"_0\">"+ 
					"\t\t<tns:fulfillRequest>"+
					"\t\t\t<nodelock xsi:type=\"xsd:string\">DISK_SERIAL_NUM=dc699f8f</nodelock>"+ //put node lock code here
					"\t\t\t<item xsi:type=\"tns:ItemElem\">"+
					"\t\t\t\t<entitlement xsi:type=\"tns:EntitlementElem\">"+
					"\t\t\t\t\t<id xsi:type=\"xsd:string\">ENTITLEMENT-ID-PLACEHOLDER</id>"+ //put entitlement id here
					"\t\t\t\t</entitlement>"+
					"\t\t\t</item>"+
					"\t\t</tns:fulfillRequest>"+ 
					"\t</SOAP-ENV:Body></SOAP-ENV:Envelope>";

				return srq;
			}
		}

		/// <summary>
		/// This shows the shape of an error response that RetrieveLicenseText turns into name=value
		/// pairs.
		/// </summary>
		public static string SoapErrorSample
		{
			get
			{
				string srq = 
					"<?xml version=\"1.0\" encoding=\"UTF-8\"?>"+
					"<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/ xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">"+
					"<soapenv:Body>"+ 
					"<fulfillResponse xmlns=\"http://schema.macrovision.com/flexnet/publisher/fulfill/\">" +
					"<licenseText xsi:nil=\"true\"/>" +
					"<error>" +
					"\t<index>0</index>" +
					"\t<name>InvalidHostId</name>" +
					"\t<arg>DISK_SERIAL_NUM=dc699f8f0</arg>" +
					"</error>"+					
					"</fulfillResponse>"+ 
					"</soapenv:Body></soapenv:Envelope>";

				return srq;
			}
		}

		//send request to server and get response
		private static ErrorCode PostHttpRequest(string serverUrl, //activation url
												string reqstr, // xml formatted string
												out string licenseText //license text
												)
		{
			ErrorCode sc = ErrorCode.SUCCESS;
			licenseText = "";
			try
			{
                // The request is encoded as ASCII even though the XML declaration and content type
                // say UTF-8; any non-ASCII character in the entitlement or lock ID becomes '?' on
                // the wire.
                System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
                byte[] postData = ascii.GetBytes(reqstr);

                string contentType = "text/xml; charset=utf-8";

                uint requestBufferLength = (uint)postData.Length;
                object responseBuffer;
                uint responseBufferLength = 0;
                // The header buffer is pre-sized to 1024 spaces, and its length is passed by ref
                // so the COM call can report how much it actually filled.
                string httpHeaders = new string(' ', 1024);
                uint httpHeadersLength = (uint)httpHeaders.Length;

                FlexLMCOMServer.CLicenseClient client = new FlexLMCOMServer.CLicenseClient();
                sc = (ErrorCode)client.RetrieveLicenseText(postData, requestBufferLength, contentType, serverUrl, out responseBuffer, ref responseBufferLength, out httpHeaders, ref httpHeadersLength);

                byte[] response = (byte[])responseBuffer;
                // Only the first responseBufferLength bytes are decoded, because the COM call
                // reports the valid length separately from the buffer it hands back.
                licenseText = ascii.GetString(response, 0, (int)responseBufferLength);
			}
			catch(Exception)
			{
                // Any exception from the COM object or the decoding counts as a connection
                // failure, and licenseText stays empty.
                sc = ErrorCode.FAILED_TO_CONNECT_SERVER;
			}
			return sc;
		}//end PostHttpRequest

		//construct an xml formatted string
		//that is used to communicate to 
		//a floating server
		private static ErrorCode ComposeSoapRequest(
									string serverUrl, // not used
									string entitlementId, //machine's entitlement Id 
									string lockId, // machine's disk serial number
									out string requestStr //return value, message string
									)
		{
			ErrorCode sc = ErrorCode.SUCCESS; // assume no error, return code

			//prime
			requestStr="";

			//when everything is good
			//building soap request
			try
			{
				//build soap xml based on template
				XmlParser docMan = new XmlParser() ;
				// The node lock and entitlement values in the template are overwritten by name at
				// index 0, so each tag must occur first where this code expects to find it.
				docMan.LoadXmlStr(SoapRequestTemplate);
                docMan.SetXmlNodeData("id", 0, entitlementId);
                docMan.SetXmlNodeData("nodelock", 0, lockId);
				requestStr = docMan.GetUTF8Xml();
				// Line breaks are removed and NULs become spaces before trimming, so the request
				// goes out as one single-line string with no embedded zero characters.
				requestStr = requestStr.Replace("\r\n", "");
				requestStr = requestStr.Replace('\0',' ');
				requestStr = requestStr.Trim();
			}
			catch(Exception)
			{
                sc = ErrorCode.FAILED_TO_COMPOSE_SOAP_REQUEST;
			}//eof try-catch block

			return sc;
		}//end ComposeSoapRequest
		
		// Trim license text from soap response
		private static ErrorCode RetrieveLicenseText(
											string licenseSoapRep, //a whole soap message
											out string licenseText //license text extracted
											)
		{
			ErrorCode sc = ErrorCode.SUCCESS; // assume no error, return code

			//prime
			licenseText="";

			//when everything is good
			//fulfilling the request
			try
			{
				//load soap in xml doc
				XmlParser docMan = new XmlParser() ;
				docMan.LoadXmlStr(licenseSoapRep) ;
				licenseText = docMan.GetXmlNodeData("licenseText",0);				
				//if no license string, check error message
				//if there is an error message, return its details
				if(licenseText == "")
				{
					XmlNode errNode = docMan.GetXmlNode("error",0);
					string errNodeStr = "";
					if(errNode!=null)
					{
						for(int i=0;i<errNode.ChildNodes.Count;i++)
						{
							// Each child of the error node is flattened to "name=value," with a
							// trailing comma, e.g. "index=0,name=InvalidHostId,arg=...,".
							errNodeStr+=errNode.ChildNodes[i].Name +
										"="+errNode.ChildNodes[i].InnerText+	",";
						}
						//let all error fall into soap error 
						//client software should print out punch line
						sc = ErrorCode.SOAP_ERROR; 
						licenseText = errNodeStr; 
					}
					else
					{
						//if no soap error either, this is a failure
						sc = ErrorCode.FAILED_TO_RETRIEVE_LICENSE_TEXT;
						// With neither license text nor an error node, the raw SOAP response is
						// returned so the caller can still see what the server sent.
						licenseText = licenseSoapRep;
					}
				}//endif license text is empty
			}
			catch(Exception)
			{
                sc = ErrorCode.FAILED_TO_LOAD_SOAP_RETURN;
                // If the response cannot be parsed, the raw response is returned as the text, just
                // as when nothing is recognised.
                licenseText = licenseSoapRep;
			}//end try-catch block

			return sc;
		}//end RetrieveLicenseText

		//contact floating lic server and get a license Text
		public static ErrorCode PostLicenseRequest(
			string serverUrl,	//floating seat lic server url
			string entitlementId,//machine's entitlement Id 
			string lockId,		// machine's disk serial number
			out string licenseText //returned value, license text
			)
		{	
			ErrorCode sc = ErrorCode.SUCCESS; // assume no error, return code
			//prime the return value
			licenseText="";

			//when everything is good
			//fulfilling the request
			try
			{
				string soapReq; //a string for xml formatted msg
				//compose soap request xml message
				sc = ComposeSoapRequest(
									serverUrl,
									entitlementId,
									lockId,
									out soapReq //composed soap msg
									);
				if(sc == ErrorCode.SUCCESS)
				{
					string licenseSoapRep;
					sc = PostHttpRequest( //call an HTTP post to server
											serverUrl,
											soapReq,//composed soap msg
											out licenseSoapRep //license in soap msg 
											);
					if(sc == ErrorCode.SUCCESS)
					{
						//get real license text
						sc = RetrieveLicenseText(licenseSoapRep,out licenseText);
					}
				}
			}
			catch(Exception e)
			{
				// On an unexpected exception, the exception message is returned in place of the
				// license text.
				licenseText=e.Message;
				sc = ErrorCode.FATAL_ERROR;
			}
			return sc;
		}//end PostLicenseRequest
	}
}
