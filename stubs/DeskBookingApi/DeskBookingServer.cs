// DeskBookingApi: a small working replacement for the desk-booking web API that Desk Monitor's
// WebApiService calls; not the real service. It serves under api/ exactly those calls, keeps accounts,
// API keys and check-ins in memory, reads the desks from a JSON file (dock MAC, 12 hex digits, to desk)
// at every check-in, and prints one line per call.
// Usage: mono DeskBookingApi.exe [prefix, default http://127.0.0.1:5080/] [desks file, default desks.json beside the exe]
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DeskBookingApi
{
    public class DeskBookingServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string desksPath;
        private readonly TextWriter output;
        private readonly object syncRoot = new object();
        /// <summary>Account names; an account's id is its index plus one.</summary>
        private readonly List<string> accounts = new List<string>();
        /// <summary>API key to account name.</summary>
        private readonly Dictionary<string, string> keys = new Dictionary<string, string>();
        /// <summary>Dock MAC address to the account checked in at its desk.</summary>
        private readonly Dictionary<string, string> checkIns = new Dictionary<string, string>();

        public DeskBookingServer(string prefix, string desksPath, TextWriter output)
        {
            listener.Prefixes.Add(prefix);
            this.desksPath = desksPath;
            this.output = output;
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            string desks = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "desks.json");
            new DeskBookingServer(prefix, desks, Console.Out).Start();
            Console.WriteLine("Desk-booking API replacement listening on " + prefix + "api/, desks from " + desks);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Handle(await listener.GetContextAsync());
                    }
                    catch (Exception ex)
                    {
                        if (listener.IsListening)
                        {
                            output.WriteLine("error: " + ex.Message);
                        }
                    }
                }
            });
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string call = request.Url.AbsolutePath.StartsWith("/api/") ? request.Url.AbsolutePath.Substring(5) : request.Url.AbsolutePath;
            string dock = request.QueryString["UsbDeviceId"];
            string who = null;
            int status = 200;
            string body = null;
            lock (syncRoot)
            {
                switch (request.HttpMethod + " " + call)
                {
                    case "GET v2/account/ensureAccountExists":
                        who = TokenAccount(request);
                        if (who == null)
                        {
                            status = 401;
                            break;
                        }
                        body = JsonConvert.SerializeObject(new { Id = AccountId(who), Name = who, Email = who });
                        break;
                    case "POST DeskMonitorApiKeyGenerator/GenerateApiKeyForDeskMonitor":
                        who = TokenAccount(request);
                        if (who == null)
                        {
                            status = 401;
                            break;
                        }
                        AccountId(who);
                        string key = Guid.NewGuid().ToString("N");
                        keys[key] = who;
                        body = JsonConvert.SerializeObject(new { Result = key, IsSuccess = true });
                        break;
                    case "POST deskMonitor/CheckIn":
                        if (!keys.TryGetValue(request.Headers["ApiAccessKey"] ?? "", out who))
                        {
                            status = 403;
                            break;
                        }
                        JToken desk = JObject.Parse(File.ReadAllText(desksPath))[dock ?? ""];
                        if (desk != null)
                        {
                            checkIns[dock] = who;
                        }
                        body = desk == null ? "null" : desk.ToString(Formatting.None);
                        break;
                    case "POST deskMonitor/CheckOut":
                        if (!keys.TryGetValue(request.Headers["ApiAccessKey"] ?? "", out who))
                        {
                            status = 403;
                            break;
                        }
                        bool checkedIn = dock != null && checkIns.TryGetValue(dock, out string holder) && holder == who;
                        if (checkedIn)
                        {
                            checkIns.Remove(dock);
                        }
                        body = checkedIn ? "true" : "false";
                        break;
                    case "GET generate_204":
                        status = 204;
                        break;
                    default:
                        status = 404;
                        break;
                }
                output.WriteLine($"{DateTime.Now:T} {who ?? "-"} {request.HttpMethod} {call}{request.Url.Query} -> {status} {body}");
            }

            context.Response.StatusCode = status;
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }

        private int AccountId(string name)
        {
            if (!accounts.Contains(name))
            {
                accounts.Add(name);
            }
            return accounts.IndexOf(name) + 1;
        }

        /// <summary>
        /// The account named in the Bearer token's payload (preferred_username), or null.
        /// </summary>
        private static string TokenAccount(HttpListenerRequest request)
        {
            string authorization = request.Headers["Authorization"] ?? "";
            string[] parts = authorization.StartsWith("Bearer ") ? authorization.Substring(7).Split('.') : new string[0];
            if (parts.Length < 2)
            {
                return null;
            }
            try
            {
                string payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                return (string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["preferred_username"];
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
