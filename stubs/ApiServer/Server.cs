// Stand-in for the vendor's account API server (sign-up, sign-in, user, plan, config, version, push
// token), the antivirus SDK download and the software update download; plain: keeps accounts in memory
// on 127.0.0.1 and answers every account with an unpaid trial plan. Only a test's own in-process call
// (SetPlan) changes a plan. An update archive is served only when it is given at the start.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace ApiServer
{
    public static class Program
    {
        // ApiServer <port> [stream=version[:archive],...]
        public static void Main(string[] args)
        {
            Server.Start(int.Parse(args[0]), args.Length > 1 ? args[1] : null);
            Console.WriteLine("listening");
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class Server
    {
        public const string BadLoginMessage = "The email address or password you entered is incorrect.";
        public const string SessionExpiredMessage = "Your session has expired, please log in again.";
        public const string SdkZipPath = "/mac/avirasdk/1/aviraredist-mac.zip";
        public static readonly string[] Signatures = { "EICAR-Test-Signature", "SystemTools-Test-Threat" };

        class Account
        {
            public string Id, Name, Email, Password, PlanCode, PlanName;
            public DateTime Expiry;
        }

        readonly HttpListener _listener = new HttpListener();
        readonly object _lock = new object();
        readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Account> _tokens = new Dictionary<string, Account>();
        readonly HashSet<string> _challenges = new HashSet<string>();
        readonly List<object> _versions = new List<object>();
        readonly Dictionary<string, byte[]> _updates = new Dictionary<string, byte[]>();
        readonly byte[] _sdkZip;

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }
        public string SdkUrl { get { return Url + SdkZipPath.TrimStart('/'); } }

        // Port 0 picks a free port. versions: "live=1.2.0,beta=1.3.0:/path/update.zip"; a version's
        // archive (a zip file, or a folder that is zipped) is served at its url, others get 404.
        public static Server Start(int port, string versions = null)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var server = new Server(port, versions);
            server._listener.Prefixes.Add(server.Url);
            server._listener.Start();
            new Thread(server.Listen) { IsBackground = true }.Start();
            return server;
        }

        Server(int port, string versions)
        {
            Port = port;
            foreach (var pair in (versions ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                var version = parts[1].Split(':', 2);
                string path = "update/" + parts[0] + "/" + version[0];
                _versions.Add(new { releaseStream = parts[0], version = version[0], url = Url + path });
                if (version.Length > 1)
                    _updates["/" + path] = Archive(version[1]);
            }
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(zip.CreateEntry("signatures.txt").Open()))
                    writer.Write(string.Join("\n", Signatures) + "\n");
                _sdkZip = ms.ToArray();
            }
        }

        public void Stop()
        {
            _listener.Stop();
        }

        // For tests only: gives an existing account another plan, e.g. a paid one.
        public void SetPlan(string email, string planCode, string planName, DateTime expiryUtc)
        {
            lock (_lock)
            {
                var account = _accounts[email];
                account.PlanCode = planCode;
                account.PlanName = planName;
                account.Expiry = expiryUtc;
            }
        }

        void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    // A request that fails, e.g. when the client has dropped its connection, fails alone.
                    try
                    {
                        Handle(context);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e.Message);
                        context.Response.Abort();
                    }
                });
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            byte[] bytes;
            if (request.HttpMethod == "GET" && request.Url.AbsolutePath == SdkZipPath)
            {
                response.ContentType = "application/zip";
                bytes = _sdkZip;
            }
            else if (request.HttpMethod == "GET" && _updates.TryGetValue(request.Url.AbsolutePath, out bytes))
            {
                response.ContentType = "application/zip";
            }
            else
            {
                JsonElement body = default(JsonElement);
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    string text = reader.ReadToEnd();
                    if (text.Length > 0)
                        body = JsonDocument.Parse(text).RootElement;
                }
                Account account;
                int status;
                string error;
                object result;
                lock (_lock)
                {
                    _tokens.TryGetValue(request.Headers["X-Token"] ?? string.Empty, out account);
                    result = Route(request.HttpMethod + " " + request.Url.AbsolutePath.Trim('/'), body, request.Headers["X-Email"], ref account, out status, out error);
                }
                response.StatusCode = status;
                response.ContentType = "application/json";
                bytes = JsonSerializer.SerializeToUtf8Bytes(new
                {
                    meta = new { statusCode = status },
                    messages = error == null ? new object[0] : new object[] { new { message = error } },
                    data = new
                    {
                        user = account == null ? null : new { id = account.Id, name = account.Name, email = account.Email, isLicenced = true },
                        plan = account == null ? null : new { name = account.PlanName, planCode = account.PlanCode, discountPercentage = 0, expiry = account.Expiry },
                        result = result,
                    },
                });
            }
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        // account is the token's account on entry and the one whose user and plan the reply carries.
        object Route(string route, JsonElement body, string email, ref Account account, out int status, out string error)
        {
            status = 200;
            error = null;
            switch (route)
            {
                case "GET account/challenge":
                    string challenge = NewToken();
                    _challenges.Add(challenge);
                    return new { challengeToken = challenge };
                case "POST account":
                    if (!_challenges.Remove(Field(body, "challengeToken")))
                    {
                        status = 400;
                        error = "The sign-up request has expired, please try again.";
                        return null;
                    }
                    if (Field(body, "name") == null || Field(body, "email") == null || Field(body, "password") == null)
                    {
                        status = 400;
                        error = "Please enter your name, email address and a password.";
                        return null;
                    }
                    if (_accounts.ContainsKey(Field(body, "email")))
                    {
                        status = 409;
                        error = "An account with this email address already exists.";
                        return null;
                    }
                    account = new Account
                    {
                        Id = Guid.NewGuid().ToString("N"),
                        Name = Field(body, "name"),
                        Email = Field(body, "email"),
                        Password = Field(body, "password"),
                        PlanCode = "trial",
                        PlanName = "Free Trial",
                        Expiry = DateTime.UtcNow.Date.AddDays(14),
                    };
                    _accounts[account.Email] = account;
                    return new { authToken = NewSession(account) };
                case "POST auth":
                    Account found;
                    if (email == null || !_accounts.TryGetValue(email, out found) || found.Password != Field(body, "password"))
                    {
                        status = 401;
                        error = BadLoginMessage;
                        return null;
                    }
                    account = found;
                    return new { token = NewSession(account) };
                case "GET version":
                    return _versions;
            }
            if (route.StartsWith("GET update/", StringComparison.Ordinal))
            {
                status = 404;
                error = "No update archive for " + route;
                return null;
            }

            if (account == null)
            {
                status = 401;
                error = SessionExpiredMessage;
                return null;
            }
            switch (route)
            {
                case "POST auth/sso":
                    return new { token = NewToken(), urlQuery = "?loginToken=", ttl = 3600 };
                case "GET user":
                case "POST user":
                    return new { id = account.Id, name = account.Name, email = account.Email, isLicenced = true };
                case "GET plan":
                    return new { name = account.PlanName, planCode = account.PlanCode, discountPercentage = 0, expiry = account.Expiry };
                case "GET config":
                    return new { };
                case "GET push/token":
                    return new { authToken = NewToken(), remainingTtl = 30 * 24 * 3600, channelName = "account-" + account.Id };
                case "POST account/password":
                    if (Field(body, "password") == null)
                    {
                        status = 400;
                        error = "Please enter a new password.";
                        return null;
                    }
                    account.Password = Field(body, "password");
                    return new { };
                case "POST usage/action":
                case "POST usage/malware":
                    return new { };
            }
            status = 404;
            error = "Not found: " + route;
            return null;
        }

        string NewSession(Account account)
        {
            string token = NewToken();
            _tokens[token] = account;
            return token;
        }

        static byte[] Archive(string path)
        {
            if (File.Exists(path))
                return File.ReadAllBytes(path);
            using (var ms = new MemoryStream())
            {
                ZipFile.CreateFromDirectory(path, ms);
                return ms.ToArray();
            }
        }

        static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        static string Field(JsonElement body, string name)
        {
            JsonElement value;
            if (body.ValueKind != JsonValueKind.Object || !body.TryGetProperty(name, out value) || value.ValueKind != JsonValueKind.String || value.GetString().Length == 0)
                return null;
            return value.GetString();
        }
    }
}
