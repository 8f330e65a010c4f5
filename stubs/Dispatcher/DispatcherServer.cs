// Stand-in for the BraroNia dispatcher relay server (dispatcher-webapp, API v001) and the desktop software's side of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Dispatcher
{
    public class Upload
    {
        public Guid SenderId { get; set; }
        public List<Guid> ReceiverIds { get; set; }
        public string Md5 { get; set; }
        public string ContentId { get; set; }
        public string Content { get; set; }
    }

    class PairingStatus
    {
        public bool PairedByInitiator { get; set; }
        public bool PairedByInitiand { get; set; }
        public bool CommittedByInitiator { get; set; }
        public bool CommittedByInitiand { get; set; }
    }

    class Pairing
    {
        public int Tan { get; set; }
        public string Channel { get; set; }
        public Guid InitiatorId { get; set; }
        public Guid InitiandId { get; set; }
        public string Password { get; set; }
        [JsonProperty("pairingStatus")] public PairingStatus Status { get; set; } = new PairingStatus();
    }

    class Item
    {
        public string Identifier { get; set; }
        public string Channel { get; set; }
        public Guid SenderId { get; set; }
        public Guid ReceiverId { get; set; }
        public string Md5 { get; set; }
        public string ContentId { get; set; }
        public string Content { get; set; }
        public long Created { get; set; }
        public int Status { get; set; } = 1;
    }

    class State
    {
        public Guid DesktopId { get; set; }
        public Dictionary<Guid, string> Devices { get; set; } = new Dictionary<Guid, string>();
        public List<Pairing> Pairings { get; set; } = new List<Pairing>();
        public List<Guid> Phones { get; set; } = new List<Guid>();
        public List<Item> Items { get; set; } = new List<Item>();
    }

    class HttpError : Exception
    {
        public readonly int Code;
        public HttpError(int code) { Code = code; }
    }

    public class DispatcherServer
    {
        public const string Channel = "Rind";
        public static readonly Guid PreSharedMobileId = new Guid("00000004-0004-0004-0004-000000000004");
        public const string PreSharedMobilePassword = "myDemoPassword";
        const string Prefix = "/dispatcher-webapp/v001/";
        static readonly JsonSerializerSettings camelCase = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };

        readonly object sync = new object();
        readonly List<Upload> uploads = new List<Upload>();
        HttpListener listener;
        State state;
        string statePath;

        public int Port { get; private set; }
        public string BaseAddress => $"http://127.0.0.1:{Port}/dispatcher-webapp/";
        public string ManagementDataJson { get; set; }
        public Guid DesktopId => state.DesktopId;
        public int Tan { get { lock (sync) return state.Pairings.Last().Tan; } }
        public List<Upload> Uploads { get { lock (sync) return uploads.ToList(); } }
        public List<Guid> Phones { get { lock (sync) return state.Phones.ToList(); } }

        /// <summary>Port 0 takes a free port. The state file, if given, is read at start and written after each change.</summary>
        public static DispatcherServer Start(int port, string managementDataJson, string statePath = null)
        {
            var server = new DispatcherServer { ManagementDataJson = managementDataJson, statePath = statePath };
            server.state = statePath != null && File.Exists(statePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath)) : new State();
            if (server.state.DesktopId == Guid.Empty)
            {
                server.state.DesktopId = Guid.NewGuid();
                server.state.Devices[server.state.DesktopId] = NewPassword();
            }
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            server.Port = port;
            server.listener = new HttpListener();
            server.listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.listener.Start();
            lock (server.sync)
            {
                var open = server.state.Pairings.LastOrDefault();
                if (open == null || open.Status.CommittedByInitiand) server.NewTan();
                else Console.WriteLine("TAN: " + open.Tan);
                server.Save();
            }
            Task.Run(server.Listen);
            return server;
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>The desktop queues master data for every paired phone.</summary>
        public void QueueManagementData(string json)
        {
            lock (sync)
            {
                ManagementDataJson = json;
                foreach (var phone in state.Phones) Enqueue(state.DesktopId, phone, Channel, Md5(json), "ManagementData", json);
                Save();
            }
        }

        void NewTan()
        {
            int tan;
            do tan = RandomNumberGenerator.GetInt32(100000, 1000000); while (state.Pairings.Any(p => p.Tan == tan));
            state.Pairings.Add(new Pairing { Tan = tan, Channel = Channel, InitiatorId = state.DesktopId, Status = { PairedByInitiator = true } });
            Console.WriteLine("TAN: " + tan);
        }

        void Enqueue(Guid sender, Guid receiver, string channel, string md5, string contentId, string content)
        {
            var created = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            state.Items.Add(new Item { Identifier = Guid.NewGuid().ToString(), Channel = channel, SenderId = sender, ReceiverId = receiver, Md5 = md5, ContentId = contentId, Content = content, Created = created });
        }

        void Save()
        {
            if (statePath != null) File.WriteAllText(statePath, JsonConvert.SerializeObject(state, Formatting.Indented));
        }

        async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string body;
                lock (sync)
                {
                    body = Answer(context.Request);
                    if (context.Request.HttpMethod != "GET" || context.Request.Url.AbsolutePath.Contains("/pairing/")) Save();
                }
                var bytes = Encoding.UTF8.GetBytes(body ?? "");
                response.ContentType = body != null && (body.StartsWith("{") || body.StartsWith("[")) ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (HttpError e)
            {
                response.StatusCode = e.Code;
                if (e.Code == 401) response.AddHeader("WWW-Authenticate", "Basic realm=\"dispatcher\"");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                response.StatusCode = 400;
            }
            response.Close();
        }

        string Answer(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath;
            if (!path.StartsWith(Prefix)) throw new HttpError(404);
            var a = path.Substring(Prefix.Length).Split('/').Select(Uri.UnescapeDataString).ToArray();
            var call = a[0] + "/" + (a.Length > 1 ? a[1] : "");
            var user = Authenticate(request, call.StartsWith("pairing/"));
            switch (request.HttpMethod + " " + call)
            {
                case "GET pairing/request": return Json(RequestPairing(a[2], int.Parse(a[3]), bool.Parse(a[4])));
                case "GET pairing/commit": return Json(CommitPairing(a[2], int.Parse(a[3]), bool.Parse(a[4])).Status);
                case "GET pairing/status": return Json(FindPairing(a[2], int.Parse(a[3])).Status);
                case "POST content/upload": return UploadContent(request, user, a[2], a[3], a.Skip(4).Select(Guid.Parse).ToList());
                case "GET content/queue":
                    var ids = a.Skip(3).Select(Guid.Parse).ToList();
                    return Json(state.Items.Where(i => i.Channel == a[2] && ids.Contains(i.ReceiverId) && i.Status != 2 && i.Status != 3)
                        .Select(i => new { i.SenderId, i.ReceiverId, i.Md5, i.ContentId, i.Identifier, i.Created, Priority = 0L }));
                case "GET content/download":
                    var item = Items(a[2], a[3], a[4]).FirstOrDefault(i => i.ReceiverId == Guid.Parse(a[5]));
                    return item?.Content ?? throw new HttpError(404);
                case "PUT content/status":
                    var list = JsonConvert.DeserializeObject<StatusList>(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd()).List;
                    foreach (var s in list)
                        foreach (var i in Items(a[2], a[3], a[4]).Where(i => i.ReceiverId == s.DeviceId)) i.Status = s.Status;
                    return "";
                case "GET content/status":
                    var devices = a.Skip(5).Select(Guid.Parse).ToList();
                    return Json(Items(a[2], a[3], a[4]).Where(i => devices.Contains(i.ReceiverId)).Select(i => new { DeviceId = i.ReceiverId, i.Status }));
            }
            throw new HttpError(404);
        }

        class StatusList
        {
            public List<DeviceStatus> List { get; set; }
        }

        class DeviceStatus
        {
            public Guid DeviceId { get; set; }
            public int Status { get; set; }
        }

        Guid Authenticate(HttpListenerRequest request, bool pairing)
        {
            var header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ")) throw new HttpError(401);
            var parts = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(':', 2);
            if (parts.Length == 2 && Guid.TryParse(parts[0], out var id))
            {
                if (pairing ? id == PreSharedMobileId && parts[1] == PreSharedMobilePassword : state.Devices.TryGetValue(id, out var password) && password == parts[1])
                    return id;
            }
            throw new HttpError(401);
        }

        Pairing FindPairing(string channel, int tan)
        {
            return state.Pairings.FirstOrDefault(p => p.Channel == channel && p.Tan == tan) ?? throw new HttpError(404);
        }

        Pairing RequestPairing(string channel, int tan, bool isInitiator)
        {
            var pairing = FindPairing(channel, tan);
            if (isInitiator) pairing.Status.PairedByInitiator = true;
            else
            {
                if (pairing.Status.CommittedByInitiand) throw new HttpError(404);
                if (pairing.InitiandId == Guid.Empty)
                {
                    pairing.InitiandId = Guid.NewGuid();
                    pairing.Password = NewPassword();
                }
                pairing.Status.PairedByInitiand = true;
            }
            return pairing;
        }

        /// <summary>The desktop commits as soon as the phone does; the phone then gets the master data and a new TAN is made.</summary>
        Pairing CommitPairing(string channel, int tan, bool isInitiator)
        {
            var pairing = FindPairing(channel, tan);
            if (isInitiator) pairing.Status.CommittedByInitiator = true;
            else if (!pairing.Status.CommittedByInitiand)
            {
                if (!pairing.Status.PairedByInitiand) throw new HttpError(404);
                pairing.Status.CommittedByInitiand = pairing.Status.CommittedByInitiator = true;
                state.Devices[pairing.InitiandId] = pairing.Password;
                state.Phones.Add(pairing.InitiandId);
                Console.WriteLine($"Paired: phone {pairing.InitiandId} with TAN {tan}");
                if (ManagementDataJson != null) Enqueue(state.DesktopId, pairing.InitiandId, channel, Md5(ManagementDataJson), "ManagementData", ManagementDataJson);
                NewTan();
            }
            return pairing;
        }

        string UploadContent(HttpListenerRequest request, Guid sender, string channel, string md5, List<Guid> receivers)
        {
            var boundary = request.ContentType.Split("boundary=")[1].Trim('"');
            var body = "\r\n" + new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            var fields = new Dictionary<string, string>();
            foreach (var part in body.Split("\r\n--" + boundary).Skip(1).TakeWhile(p => !p.StartsWith("--")))
            {
                var split = part.IndexOf("\r\n\r\n");
                var name = part.Substring(0, split).Split("name=\"")[1].Split('"')[0];
                fields[name] = part.Substring(split + 4);
            }
            var upload = new Upload { SenderId = sender, ReceiverIds = receivers, Md5 = md5, ContentId = fields["contentId"], Content = fields["content"] };
            foreach (var receiver in receivers) Enqueue(sender, receiver, channel, md5, upload.ContentId, upload.Content);
            uploads.Add(upload);
            Console.WriteLine($"--- Upload {uploads.Count}: {upload.ContentId} from {sender} to {string.Join(", ", receivers)}");
            Console.WriteLine(upload.Content);
            Console.WriteLine("---");
            return "";
        }

        IEnumerable<Item> Items(string channel, string md5, string contentId)
        {
            return state.Items.Where(i => i.Channel == channel && i.Md5 == md5 && i.ContentId == contentId);
        }

        static string Json(object value) => JsonConvert.SerializeObject(value, camelCase);

        static string NewPassword() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

        public static string Md5(string content) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(content)));
    }
}
