/*
 * Thin wrapper over HttpWebRequest for one URI, sending GET, DELETE, POST and PUT with pre-set
 * Basic authentication and gzip. Bodies go through Upload, which starts the request-stream and
 * response phases asynchronously, then blocks on each. ApplyTimeout aborts the request if a phase
 * outlasts Timeout. HandleAborted turns the WebException from such an abort into one with a
 * timeout message. GET and DELETE instead use the request's own synchronous Timeout.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Collections.Generic;

namespace BraroNia.Network
{
    public class HttpClient
    {
        public readonly string Uri;
        public NetworkCredential Credentials;
        /// <summary>
        /// Milliseconds, used for both the synchronous request timeout and the per-phase upload
        /// waits.
        /// </summary>
        public int Timeout = 50000;

        public HttpClient(string uri)
        {
            Uri = uri;
        }

        /// <summary>
        /// A fresh boundary per call is put in the Content-Type header and used to frame every
        /// field.
        /// </summary>
        public void Post(Dictionary<string, string> content)
        {
            var boundary = MultiPartFormDataCreator.CreateFormDataBoundary();
            Post("multipart/form-data; boundary=" + boundary, MultiPartFormDataCreator.CreateFormData(content, boundary));
        }

        /// <summary>
        /// Strings are always sent as UTF-8 bytes.
        /// </summary>
        public void Post(string contentType, string content)
        {
            Post(contentType, Encoding.UTF8.GetBytes(content));
        }

        public void Post(string contentType, byte[] content)
        {
            var request = CreateRequest();
            request.Method = "POST";
            Upload(request, contentType, content);
        }

        public void Put(string contentType, string content)
        {
            Put(contentType, Encoding.UTF8.GetBytes(content));
        }

        public void Put(string contentType, byte[] content)
        {
            var request = CreateRequest();
            request.Method = "PUT";
            Upload(request, contentType, content);
        }

        public string Get()
        {
            var request = CreateRequest();
            request.Method = "GET";
            request.Timeout = Timeout;
            return GetResponseString(request);
        }

        public void Delete()
        {
            var request = CreateRequest();
            request.Method = "DELETE";
            request.Timeout = Timeout;
            request.AllowWriteStreamBuffering = true;
            
            GetResponse(request);
        }

        /// <summary>
        /// Each phase registers a timeout watcher, waits for completion, which an abort also
        /// causes, then unregisters the watcher before calling End*.
        /// </summary>
        protected virtual void Upload(HttpWebRequest request, string contentType, byte[] content)
        {
            request.ContentType = contentType;
            request.ContentLength = content.Length;
            request.KeepAlive = false;
            request.SendChunked = true;
            var asyncRequestResult = request.BeginGetRequestStream(null, null);
            var handle = ApplyTimeout(asyncRequestResult, request);
            asyncRequestResult.AsyncWaitHandle.WaitOne();
            handle.Unregister(null);

            SendPayload(asyncRequestResult, request, content);

            var asyncResponseResult = request.BeginGetResponse(null, null);
            var asyncResultHandle = ApplyTimeout(asyncResponseResult, request);
            asyncResponseResult.AsyncWaitHandle.WaitOne();
            asyncResultHandle.Unregister(null);

            // The response is only opened and disposed; a non-success status still throws from
            // EndGetResponse.
            GetAsyncResponse(asyncResponseResult, request);
        }

        private void SendPayload(IAsyncResult requestResult, HttpWebRequest request, byte[] payload)
        {
            HandleAborted(() =>
            {
                using (var writer = request.EndGetRequestStream(requestResult))
                {
                    writer.Write(payload, 0, payload.Length);
                }
            });
        }

        private void GetAsyncResponse(IAsyncResult responseResult, HttpWebRequest request)
        {
            HandleAborted(() =>
            {
                using (request.EndGetResponse(responseResult)) { }
            });
        }

        private void HandleAborted(Action action)
        {
            try
            {
                action();
            }
            catch (WebException e)
            {
                // Relies on the message text, checked case-insensitively, to tell an abort from
                // other web errors; anything else is rethrown unchanged.
                if (e.Message.Contains("aborted", StringComparison.OrdinalIgnoreCase))
                {
                    throw new WebException("Aborted due to timeout", e);
                }

                throw;
            }
        }

        private HttpWebRequest CreateRequest()
        {
            try
            {
                // Expect: 100-continue is disabled and redirects are not followed; write buffering
                // is off, so the body is streamed rather than kept for resending.
                var request = WebRequest.CreateDefault( new Uri(Uri)) as HttpWebRequest;
                request.ServicePoint.Expect100Continue = false;
                request.AllowWriteStreamBuffering = false;
                request.AllowAutoRedirect = false;
                request.AutomaticDecompression = DecompressionMethods.GZip;
                request.Headers[HttpRequestHeader.AcceptEncoding] = "gzip";
                SetBasicAuthHeader(request);
                return request;              
            }
            catch(Exception e) {
                // The message is printed before the exception is passed on.
                System.Console.WriteLine(e.Message);
                // The failure goes on to the caller with its own cause.
                throw;
            }


        }

        private RegisteredWaitHandle ApplyTimeout(IAsyncResult asyncResult, HttpWebRequest request)
        {
            // With executeOnlyOnce true, the callback runs at most once; timedOut is true only if
            // the handle stays unsignaled for Timeout ms, and then Abort ends the pending phase.
            return ThreadPool.RegisterWaitForSingleObject(
                                   asyncResult.AsyncWaitHandle,
                                   (state, timedOut) =>
                                   {
                                       if (timedOut)
                                       {
                                           request.Abort();
                                       }
                                   },
                                   null,
                                   Timeout,
                                   true);
        }

        private static string GetResponseString(HttpWebRequest request)
        {
            using (var response = request.GetResponse())
            {
                using (var responseReader = response.GetResponseStream())
                {
                    using (var reader = new StreamReader(responseReader))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }

        private static void GetResponse(HttpWebRequest request)
        {
            // The body is ignored; disposing closes the connection's response.
            using (request.GetResponse()) { }
        }

        /// <summary>
        /// Without credentials no Authorization header is set; credentials are sent up front
        /// instead of after a challenge.
        /// </summary>
        private void SetBasicAuthHeader(HttpWebRequest request)
        {
            if (Credentials == null)
            {
                return;
            }

            var authInfo = Credentials.UserName + ":" + Credentials.Password;
            authInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(authInfo));
            // User u with password p gives "u:p", Base64 "dTpw", so the header is "Basic dTpw".
            request.Headers["Authorization"] = "Basic " + authInfo;
        }
    }
}
