using Pelvevel.InfoRetrieval;
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Net;
using System.Xml;
using System.Net.Sockets;

namespace Pelvevel.InfoRetrieval.Utils
{
    /// <summary>
    /// Sends GET or POST requests to the search server and maps failures. Timeouts become
    /// SearchServerTimeoutException carrying the server host. A Java "Connection refused" in the
    /// error body becomes a SocketException. Anything else becomes an Exception whose message
    /// carries the details.
    /// </summary>
    public static class CVHttpUtility
    {
        /// <summary>
        /// A timeout is recognised only when the WebException message equals this text (the
        /// runtime's wording, with its full stop), ignoring case. A differently worded message
        /// falls through to the generic error paths.
        /// </summary>
        private static string timeoutExceptMsg = "The operation has timed out.";//used to check for http timeout

        /// <summary>
        /// this function fires a get query and returns the output stream 
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static HttpWebResponse GetHttpWebResponseFromGet(string url, int timeout, string contentType = @"application/x-www-form-urlencoded")
        {
            // The caller owns the returned response and must dispose it, as GetXmlDocumentFromGet
            // does with using.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = @"GET";
            if (!string.IsNullOrEmpty(contentType))
                request.ContentType = contentType;
            // Timeout is in milliseconds and gets one extra second, so 30000 becomes 31000. This
            // lets the server's own limit expire first and its reply still arrive. Values near
            // int.MaxValue wrap negative and are rejected by the setter.
            request.Timeout = timeout + 1000;
            string errMsg = string.Empty;
            //1. check for http response

            //2.1 post to mediatree
            HttpWebResponse httpWebResponse = null;
            try
            {
                httpWebResponse = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException webEx)
            {
                HttpStatusCode httpStatusCode = 0;

                if (httpWebResponse != null)
                    httpStatusCode = httpWebResponse.StatusCode;

                //1. if timeout
                if (webEx.Message.Equals(timeoutExceptMsg, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    // The host of the url is passed so callers can tell which server timed out.
                    string searchserver = new Uri(url).Host;
                    throw new SearchServerTimeoutException(string.Empty, webEx, searchserver);
                }
                //2. if not other error
                else if (webEx.Response != null)
                {
                    // The error body is read so the server's error text ends up in the exception
                    // message.
                    Stream inputStream = webEx.Response.GetResponseStream();
                    string streamResponse = @"";
                    if (inputStream != null)
                        streamResponse = new StreamReader(inputStream).ReadToEnd();//read the stream response

                    //if stream resposne has java exception
                    //assume connection refused
                    if (streamResponse.Contains(@"java.net.ConnectException: Connection refused"))
                    {
                        // A refused connection reported by the server is raised as a
                        // ConnectionRefused SocketException. Callers then handle it the same way
                        // as a local refusal.
                        throw new SocketException((int)SocketError.ConnectionRefused);
                    }
                    else
                    {
                        errMsg = @"Error in SolrSearchers-GetXml-GetResponseStream" + Environment.NewLine;
                        if (httpStatusCode != 0)
                            errMsg += @"HttpStatusCode: " + httpStatusCode.ToString() + Environment.NewLine;

                        if (streamResponse != @"")
                            errMsg += @"StreamResponse: " + streamResponse + Environment.NewLine + @"End-of-stream-response" + Environment.NewLine;
                    }
                }
                else
                {
                    // With no response at all, only the WebException message is used.
                    errMsg += webEx.Message;
                }
                // Every error except timeout and refusal gets the url appended, and the
                // WebException is kept as the inner exception.
                errMsg += string.Format(" while accessing url:[{0}]", url);
                throw new Exception(errMsg, webEx);
            }
            return httpWebResponse;
        }

        /// <summary>
        /// fires a post query and returns an output stream 
        /// </summary>
        /// <param name="url"></param>
        /// <param name="queryparameters"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static HttpWebResponse GetHttpWebResponseFromPost(string url,
                                                                string queryparameters,
                                                                int timeout,
                                                                string contentType = @"application/x-www-form-urlencoded")
        {
            //format request
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // A null queryparameters makes GetBytes throw ArgumentNullException.
            byte[] bytes = Encoding.UTF8.GetBytes(queryparameters);
            request.Method = @"POST";
            request.ContentType = contentType;
            // ContentLength is the UTF-8 byte count, not the character count. For example, "é"
            // counts as 2.
            request.ContentLength = bytes.Length;
            request.Timeout = timeout + 1000; //add 1 sec to allow mediatree "after" time out


            Stream requestStream = null;
            try
            {
                // On this runtime the request stream is buffered: connect failures and timeouts
                // surface at GetResponse below, where a socket failure is rethrown as is.
                requestStream = request.GetRequestStream();
            }
            catch (SocketException)//rethrow sockets exceptions as is
            {
                throw;
            }
            catch (Exception e)
            {
                // A wrapped socket failure is rethrown as a plain SocketException, without the
                // original attached.
                if (e.InnerException != null && e.InnerException.GetType() == typeof(SocketException))
                    throw new SocketException();

                //if timeout
                if ((e.GetType() == typeof(WebException)) &&
                    e.Message.Equals(timeoutExceptMsg,
                    System.StringComparison.CurrentCultureIgnoreCase))
                {
                    string searchserver = new Uri(url).Host;
                    throw new SearchServerTimeoutException(string.Empty, e, searchserver);
                }
                else
                {
                    // The message includes the full request body.
                    string errMsg = @"Error in SolrSearchers-GetXml-GetRequestStream" + Environment.NewLine +
                                @"Url: " + url + Environment.NewLine +
                                @"QueryParameters: " + queryparameters + Environment.NewLine;
                    throw new Exception(errMsg, e);
                }
            }
            finally
            {
                if (requestStream != null)
                {
                    // requestStream is non-null only when opening succeeded, so the body is
                    // written only then. It must be closed before GetResponse, which expects all
                    // ContentLength bytes.
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }
            }

            //2.1 post to mediatree
            HttpWebResponse httpWebResponse = null;
            try
            {
                // As the GET path maps it, except the url is not appended and a refused connection is
                // rethrown as its SocketException. With no response, the WebException message is used alone.
                httpWebResponse = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException webEx)
            {
                HttpStatusCode httpStatusCode = 0;

                if (httpWebResponse != null)
                    httpStatusCode = httpWebResponse.StatusCode;

                if (webEx.InnerException?.InnerException is SocketException socketEx)
                    throw socketEx;
                //1. if timeout
                if (webEx.Message.Equals(timeoutExceptMsg, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    string searchserver = new Uri(url).Host;
                    throw new SearchServerTimeoutException(string.Empty, webEx, searchserver);
                }
                //2. if not other error
                else if (webEx.Response != null)
                {
                    Stream inputStream = webEx.Response.GetResponseStream();
                    string streamResponse = @"";
                    if (inputStream != null)
                        streamResponse = new StreamReader(inputStream).ReadToEnd();//read the stream response

                    //if stream resposne has java exception
                    //assume connection refused
                    if (streamResponse.Contains(@"java.net.ConnectException: Connection refused"))
                    {
                        throw new SocketException((int)SocketError.ConnectionRefused);
                    }
                    else
                    {
                        string errMsg = @"Error in SolrSearchers-GetXml-GetResponseStream" + Environment.NewLine;
                        if (httpStatusCode != 0)
                            errMsg += @"HttpStatusCode: " + httpStatusCode.ToString() + Environment.NewLine;

                        if (streamResponse != @"")
                            errMsg += @"StreamResponse: " + streamResponse + Environment.NewLine + @"End-of-stream-response" + Environment.NewLine;

                        throw new Exception(errMsg, webEx);
                    }
                }
                else
                    throw new Exception(webEx.Message, webEx);
            }

            return httpWebResponse;
        }

        /// <summary>
        /// fires a query and returns the response as an xml doc
        /// </summary>
        /// <param name="url"></param>
        /// <param name="queryparameters">body of the post request</param>
        /// <param name="timeout"></param>
        /// <param name="urlParameters">arg1=val1&arg2=val2...</param>
        public static XmlDocument GetXmlDocumentFromGet(string url,
            string queryparameters,
            int timeout,
            string urlParameters = @"",
            string contentType = @"application/x-www-form-urlencoded")
        {
            //format request
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver keeps LoadXml from fetching external DTDs or entities named in the
            // response.
            xmlDoc.XmlResolver = null;

            // urlParameters is appended after '?' as given, so it must already be encoded and url
            // must not carry a query. For example, "select" and "q=a&rows=10" give
            // "select?q=a&rows=10".
            if (!string.IsNullOrEmpty(urlParameters))
                url = string.Format("{0}?{1}", url, urlParameters);
            using (HttpWebResponse httpWebResponse = GetHttpWebResponseFromGet(url, timeout, contentType))
            {
                if (httpWebResponse != null)
                {
                    StreamReader readStream = new StreamReader(httpWebResponse.GetResponseStream());
                    // The whole body is read into memory. Malformed XML throws XmlException.
                    xmlDoc.LoadXml(readStream.ReadToEnd());
                }
            }
            return xmlDoc;
        }
    }//CVHttpUtility
}
