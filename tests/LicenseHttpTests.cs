/*
 * Tests LicenseHttp.PostLicenseRequest end to end against a one-shot HTTP listener on the loopback
 * address. Serve takes a free port from FreePort and starts an HttpListener there. It returns the
 * endpoint URL and a task that finishes with the body the client posted, so a test calls
 * PostLicenseRequest synchronously and only afterwards awaits the task to check the XML that was
 * sent. FulfillResponse wraps a fragment in a SOAP envelope, so each test sets only the payload.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using LicenseCommunication;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// LicenseHttp.PostLicenseRequest against a listener of the test's own on localhost.
    /// </summary>
    public class LicenseHttpTests
    {
        /// <summary>
        /// Binding to port 0 lets the operating system pick an unused port, which is read back from
        /// the endpoint; the listener is then stopped so the caller can bind that port itself.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Answers one request with the answer; the task gives the request's body.
        /// </summary>
        private static string Serve(string answer, out Task<string> request)
        {
            int port = FreePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            // The listener is started before Serve returns, so the request made right after it is
            // queued rather than refused.
            listener.Start();
            request = Task.Run(() =>
            {
                // GetContext blocks this background task until a request arrives; it handles one
                // request, and a second one would get no answer.
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response ends the body, which lets the client's read of the answer
                // finish.
                context.Response.Close();
                return body;
            });
            // The prefix covers the whole root, so this path is simply what the client posts to
            // and is not checked by the listener.
            return "http://localhost:" + port + "/gtlws/soap/Fulfill";
        }

        private static string FulfillResponse(string content)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                "<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body>" +
                "<fulfillResponse xmlns=\"http://schema.macrovision.com/flexnet/publisher/fulfill/\">" +
                content + "</fulfillResponse></soapenv:Body></soapenv:Envelope>";
        }

        [Fact]
        public async Task PostLicenseRequestSendsIdsAndReturnsLicenseText()
        {
            Task<string> request;
            string url = Serve(FulfillResponse("<licenseText>FEATURE f vendor 1.0 permanent</licenseText>"), out request);
            string text;
            Assert.Equal(ErrorCode.SUCCESS, LicenseHttp.PostLicenseRequest(url, "ENT-1", "DISK_SERIAL_NUM=abc", out text));
            Assert.Equal("FEATURE f vendor 1.0 permanent", text);

            XmlDocument sent = new XmlDocument();
            // The task completes once the response has been written, so awaiting it after the call
            // has returned yields the posted body without holding up the call.
            sent.LoadXml(await request);
            Assert.Equal("ENT-1", sent.GetElementsByTagName("id")[0].InnerText);
            Assert.Equal("DISK_SERIAL_NUM=abc", sent.GetElementsByTagName("nodelock")[0].InnerText);
        }

        [Fact]
        public void AnswerWithoutLicenseTextGivesErrorOrRawAnswer()
        {
            Task<string> request;
            string text;
            // An empty licenseText next to an error element is expected to give the error's
            // children as name=value pairs, each followed by a comma, with the tabs between them
            // dropped.
            string url = Serve(FulfillResponse("<licenseText/><error>\t<index>0</index>\t<name>InvalidHostId</name>" +
                "\t<arg>x</arg></error>"), out request);
            Assert.Equal(ErrorCode.SOAP_ERROR, LicenseHttp.PostLicenseRequest(url, "ENT-1", "lock", out text));
            Assert.Equal("index=0,name=InvalidHostId,arg=x,", text);

            // With no licenseText element at all, the whole raw answer is expected back as the
            // text.
            string answer = FulfillResponse("<status>busy</status>");
            url = Serve(answer, out request);
            Assert.Equal(ErrorCode.FAILED_TO_RETRIEVE_LICENSE_TEXT, LicenseHttp.PostLicenseRequest(url, "ENT-1", "lock", out text));
            Assert.Equal(answer, text);
        }

        [Fact]
        public void NothingListeningFailsToConnect()
        {
            string text;
            // The port was freed and nothing listens on it, so the connection fails and the out
            // text is expected to be empty.
            string url = "http://localhost:" + FreePort() + "/gtlws/soap/Fulfill";
            Assert.Equal(ErrorCode.FAILED_TO_CONNECT_SERVER, LicenseHttp.PostLicenseRequest(url, "ENT-1", "lock", out text));
            Assert.Equal("", text);
        }
    }
}
