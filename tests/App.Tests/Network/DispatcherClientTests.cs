/*
 * Checks the HTTP requests that the dispatcher client sends by pointing it at a local listener
 * that serves one request. Each test starts a OneShotServer with a reply body and status, then
 * calls one client method. It then disposes the server, which waits until the request has been
 * recorded, and asserts on the method, path, headers and body. The pairing and queue tests also
 * check what the client parsed from the reply.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BraroNia.Network;
using Xunit;

namespace App.Tests.Network
{
    /// <summary>A one-request listener on 127.0.0.1 that records the request and answers with a given body.</summary>
    sealed class OneShotServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string BaseAddress;
        /// <summary>
        /// The serving task writes these fields. Tests read them only after Dispose has waited for
        /// that task, since an earlier read could see null.
        /// </summary>
        public string Method, Path, Authorization, ContentType, Body;
        readonly Task serving;

        public OneShotServer(string reply, int status = 200)
        {
            // Binding port 0 makes the OS pick a free port. The probe socket is then stopped so
            // HttpListener can claim that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with a slash. The client appends its request paths
            // below this base address.
            BaseAddress = $"http://127.0.0.1:{port}/dispatcher-webapp/";
            listener.Prefixes.Add(BaseAddress);
            listener.Start();
            // Handles exactly one request in the background. GetContext blocks until the client
            // connects, so the constructor returns before any request arrives.
            serving = Task.Run(() =>
            {
                var ctx = listener.GetContext();
                Method = ctx.Request.HttpMethod;
                Path = ctx.Request.Url.AbsolutePath;
                Authorization = ctx.Request.Headers["Authorization"];
                ContentType = ctx.Request.ContentType;
                Body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                ctx.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(reply);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response completes it, which lets the client's blocking call return.
                ctx.Response.Close();
            });
        }

        public void Dispose()
        {
            // Waits up to ten seconds for the single request to be served. Tests call this
            // explicitly before asserting, and again at the end of their using block.
            serving.Wait(TimeSpan.FromSeconds(10));
            listener.Close();
        }
    }

    public class DispatcherClientTests
    {
        /// <summary>
        /// A fixed device id, so the test can compare it against the path, the body and the parsed
        /// reply.
        /// </summary>
        static readonly Guid Phone = Guid.Parse("0a1b2c3d-0000-4000-8000-000000000001");

        [Fact]
        public void PairingRequestGoesToTheChannelAndTanPathWithPreemptiveBasicAuth()
        {
            var mobile = DispatcherSettings.PreSharedMobile();
            Pairing pairing;
            using (var server = new OneShotServer("{\"tan\":123456,\"initiatorId\":\"" + Guid.Empty + "\",\"initiandId\":\"" + Phone + "\",\"password\":\"pw\",\"pairingStatus\":{\"pairedByInitiand\":true}}"))
            {
                var client = DispatcherClient.CreateForPairing(server.BaseAddress, new NetworkCredential(mobile.DeviceId.ToString(), mobile.Password), "Rind");
                pairing = client.RequestPairing(123456, false);
                server.Dispose();
                Assert.Equal("GET", server.Method);
                // The path is built from channel "Rind", TAN 123456 and the bool argument, which
                // is rendered through its ToString as "False".
                Assert.Equal("/dispatcher-webapp/v001/pairing/request/Rind/123456/False", server.Path);
                // The expected header is the lower-cased device id, a colon and the password,
                // UTF-8 encoded and base64. The server never sends a 401 challenge, so the header
                // must already be on the first request.
                var expected = Convert.ToBase64String(Encoding.UTF8.GetBytes(mobile.DeviceId.ToString().ToLower() + ":" + mobile.Password));
                Assert.Equal("Basic " + expected, server.Authorization);
            }
            Assert.Equal(Phone, pairing.InitiandId);
            Assert.Equal("pw", pairing.Password);
        }

        [Fact]
        public void UploadPostsMultipartToTheUpperCaseMd5OfTheContentAndTheReceiver()
        {
            using (var server = new OneShotServer(""))
            {
                var client = DispatcherClient.CreateForContent(server.BaseAddress, new NetworkCredential(Phone.ToString(), "pw"), "Rind", Guid.Empty);
                client.UploadString("TierBrDokumentation", "{}");
                server.Dispose();
                Assert.Equal("POST", server.Method);
                // The segment is the upper-case hex MD5 of the uploaded string "{}", followed by
                // the receiver GUID given at creation.
                Assert.Equal("/dispatcher-webapp/v001/content/upload/Rind/99914B932BD37A50B983C5E7C90AE93B/" + Guid.Empty, server.Path);
                // The boundary is generated per request, so only the prefix is compared.
                Assert.StartsWith("multipart/form-data; boundary=", server.ContentType);
                Assert.Contains("name=\"contentId\"", server.Body);
                Assert.Contains("TierBrDokumentation", server.Body);
                Assert.Contains("{}", server.Body);
            }
        }

        [Fact]
        public void StatusIsPutAsCamelCaseListForEveryDevice()
        {
            using (var server = new OneShotServer(""))
            {
                var client = DispatcherClient.CreateForContent(server.BaseAddress, new NetworkCredential(Phone.ToString(), "pw"), "Rind", Phone);
                client.SendStatus("ABC", "ManagementData", ContentStatus.Synchronized);
                server.Dispose();
                Assert.Equal("PUT", server.Method);
                Assert.Equal("/dispatcher-webapp/v001/content/status/Rind/ABC/ManagementData", server.Path);
                // ContentStatus.Synchronized serializes as the number 2. The list holds one entry,
                // for the device given to CreateForContent.
                Assert.Equal("{\"list\":[{\"deviceId\":\"" + Phone + "\",\"status\":2}]}", server.Body);
            }
        }

        [Fact]
        public void QueueKeepsTheElementsOfTheConfiguredDeviceAndRefusesForeignReceivers()
        {
            // A literal "{0}" is swapped in with Replace rather than string.Format, because the
            // JSON braces would break Format.
            var element = "{\"senderId\":\"" + Guid.Empty + "\",\"receiverId\":\"{0}\",\"md5\":\"AB\",\"contentId\":\"ManagementData\",\"created\":5}";
            using (var server = new OneShotServer("[" + element.Replace("{0}", Phone.ToString()) + "]"))
            {
                var client = DispatcherClient.CreateForContent(server.BaseAddress, new NetworkCredential(Phone.ToString(), "pw"), "Rind", Phone);
                var queue = client.ReceiveDataQueue();
                server.Dispose();
                Assert.Equal("/dispatcher-webapp/v001/content/queue/Rind/" + Phone, server.Path);
                Assert.Equal("AB", Assert.Single(queue).ChecksumMD5);
            }
            // The element's receiverId is a random GUID that differs from the configured device,
            // so reading the queue throws KeyNotFoundException.
            using (var server = new OneShotServer("[" + element.Replace("{0}", Guid.NewGuid().ToString()) + "]"))
            {
                var client = DispatcherClient.CreateForContent(server.BaseAddress, new NetworkCredential(Phone.ToString(), "pw"), "Rind", Phone);
                Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => client.ReceiveDataQueue());
            }
        }

        [Fact]
        public void AnHttpErrorStatusRaisesAWebException()
        {
            using (var server = new OneShotServer("unknown TAN", 404))
            {
                var client = DispatcherClient.CreateForPairing(server.BaseAddress, new NetworkCredential(Phone.ToString(), "pw"), "Rind");
                // The 404 status makes CommitPairing throw WebException regardless of the reply
                // text.
                Assert.Throws<WebException>(() => client.CommitPairing(1, false));
            }
        }
    }
}
