// Stand-in for the activation (licence) server behind .../gtlws/soap/Fulfill, which can't be had
// here. It holds no entitlements and never issues a licence: it answers every fulfillRequest with
// an error that names the entitlement id of that request as unknown.
using System;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace ActivationServer
{
    /// <summary>
    /// Activation server stand-in on HttpListener, bound to localhost.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Serves on the port given as the first argument until stopped.
        /// </summary>
        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Refusing every request at http://localhost:" + args[0] + "/gtlws/soap/Fulfill");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string entitlementId = "";
                try
                {
                    XmlDocument request = new XmlDocument();
                    request.Load(context.Request.InputStream);
                    XmlNodeList ids = request.GetElementsByTagName("id");
                    if (ids.Count > 0)
                    {
                        entitlementId = ids[0].InnerText;
                    }
                }
                catch (XmlException)
                {
                }
                string answer =
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                    "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\">" +
                    "<soapenv:Body>" +
                    "<fulfillResponse xmlns=\"http://schema.macrovision.com/flexnet/publisher/fulfill/\">" +
                    "<licenseText/>" +
                    "<error><index>0</index><name>UnknownEntitlementId</name>" +
                    "<arg>" + SecurityElement.Escape(entitlementId) + "</arg></error>" +
                    "</fulfillResponse></soapenv:Body></soapenv:Envelope>";
                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                Console.WriteLine("Refused entitlement " + entitlementId);
            }
        }
    }
}
