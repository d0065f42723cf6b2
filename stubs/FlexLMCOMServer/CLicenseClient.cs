// Stand-in for CLicenseClient of the native FlexLMCOMServer COM library, which can't be had here.
// It really posts the request over HTTP with System.Net.
using System;
using System.IO;
using System.Net;

namespace FlexLMCOMServer
{
    /// <summary>
    /// Posts licence requests to an activation server.
    /// </summary>
    public class CLicenseClient
    {
        /// <summary>
        /// POSTs the request to serverUrl and hands back the body and headers of the answer.
        /// </summary>
        /// <param name="request">Request bytes</param>
        /// <param name="requestLength">Number of request bytes to send</param>
        /// <param name="contentType">Content type of the request</param>
        /// <param name="serverUrl">URL of the activation server</param>
        /// <param name="responseBuffer">Body of the answer, a byte[]</param>
        /// <param name="responseBufferLength">Length of the body</param>
        /// <param name="httpHeaders">Headers of the answer</param>
        /// <param name="httpHeadersLength">Length of the headers</param>
        /// <returns>0 (SUCCESS); a failed request throws</returns>
        public int RetrieveLicenseText(byte[] request, uint requestLength, string contentType,
            string serverUrl, out object responseBuffer, ref uint responseBufferLength,
            out string httpHeaders, ref uint httpHeadersLength)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(serverUrl);
            webRequest.Method = "POST";
            webRequest.ContentType = contentType;
            webRequest.ContentLength = requestLength;
            using (Stream requestStream = webRequest.GetRequestStream())
            {
                requestStream.Write(request, 0, (int)requestLength);
            }
            using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
            {
                MemoryStream body = new MemoryStream();
                response.GetResponseStream().CopyTo(body);
                responseBuffer = body.ToArray();
                responseBufferLength = (uint)body.Length;
                httpHeaders = response.Headers.ToString();
                httpHeadersLength = (uint)httpHeaders.Length;
            }
            return 0;
        }
    }
}
