// Stand-in for the Candoo SMS service (its old REST API and its v3 API) and for a Slack incoming webhook.
// It listens on the loopback address given on its command line, e.g. http://127.0.0.1:5080/, and keeps its state in memory.
// Old REST API: any address, a JSON body whose "method" says what to do. v3 API: <address>/send, /get-status, /balance.
// Slack webhook: <address>/slack, printed on the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CandooServer
{
    public class Program
    {
        private const int StartingCredit = 1000;
        private static readonly Dictionary<string, int> Credits = new Dictionary<string, int>();
        private static readonly List<StoredMessage> Messages = new List<StoredMessage>();

        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Candoo stand-in listening on " + args[0]);
            while (true)
            {
                var context = listener.GetContext();
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var (status, answer) = Handle(context.Request.Url.AbsolutePath, context.Request.Headers["x-api-key"], body);
                var bytes = Encoding.UTF8.GetBytes(answer as string ?? JsonConvert.SerializeObject(answer));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static (int, object) Handle(string path, string apiKey, string body)
        {
            if (path.EndsWith("/slack"))
            {
                var notification = JObject.Parse(body);
                Console.WriteLine($"Slack #{notification["channel"]}: {notification["text"]}");
                return (200, "ok");
            }
            var request = JToken.Parse(body == "" ? "null" : body);
            if (request is JObject && request["method"] != null)
            {
                return OldApi((JObject)request);
            }
            // Any non-empty x-api-key is accepted and becomes its own account; unlike the real v3
            // API, no key is verified here.
            if (string.IsNullOrEmpty(apiKey))
            {
                return (401, new { code = 401, message = "x-api-key is missing" });
            }
            var account = "key " + apiKey;
            if (path.EndsWith("/send"))
            {
                return (200, request.Select(m => Store(account, (string)m["srcNum"], (string)m["recipient"], (string)m["body"], (int)m["customerId"]))
                    .Select(m => new { statusCode = 200, messageId = m.Id, customerId = m.CustomerId, recipient = m.Recipient, status = "sent", srcNum = m.Sender }).ToList());
            }
            if (path.EndsWith("/get-status"))
            {
                return (200, request.Select(Find)
                    .Zip(request, (m, id) => new { messageId = (string)id, customerId = m?.CustomerId, status = m == null ? -1 : 1 }).ToList());
            }
            if (path.EndsWith("/balance"))
            {
                return (200, Credit(account).ToString());
            }
            return (404, new { code = 404, message = "no such address" });
        }

        private static (int, object) OldApi(JObject request)
        {
            // Only emptiness is checked: any username with any non-empty password is accepted,
            // whereas the real service authenticates the account.
            if (string.IsNullOrEmpty((string)request["username"]) || string.IsNullOrEmpty((string)request["password"]))
            {
                return (401, new { code = 401, message = "username and password are required" });
            }
            var account = "user " + request["username"];
            switch ((string)request["method"])
            {
                case "send":
                    return (200, new
                    {
                        code = 200, message = "sent",
                        data = request["messages"].Select(m => Store(account, (string)m["sender"], (string)m["recipient"], (string)m["body"], (int)m["customerId"]))
                            .Select(m => new { serverId = m.Id.ToString(), customerId = m.CustomerId.ToString(), Mobile = m.Recipient, ErrorCode = "0", srcNumber = m.Sender }).ToList()
                    });
                case "getstatus_serverId":
                    return (200, new
                    {
                        code = 200, message = "ok",
                        data = request["serverIds"].Select(Find)
                            .Zip(request["serverIds"], (m, id) => new { serverId = (string)id, customerId = m?.CustomerId.ToString(), Status = m == null ? "NotFound" : "Delivered" }).ToList()
                    });
                case "getbalance":
                    return (200, new { code = 200, message = "ok", data = Credit(account).ToString() });
                case "getInbound":
                    return (200, new
                    {
                        code = 200, message = "ok",
                        data = Messages.Where(m => m.Recipient == (string)request["number"])
                            .Select(m => new { ID = m.Id, From = m.Sender, To = m.Recipient, m.Date, m.Body, ErrorCode = "0" }).ToList()
                    });
                default:
                    return (400, new { code = 400, message = "unknown method" });
            }
        }

        private static int Credit(string account)
        {
            return Credits.TryGetValue(account, out var credit) ? credit : StartingCredit;
        }

        private static StoredMessage Find(JToken id)
        {
            return Messages.FirstOrDefault(m => m.Id.ToString() == (string)id);
        }

        private static StoredMessage Store(string account, string sender, string recipient, string body, int customerId)
        {
            Credits[account] = Credit(account) - 1;
            var message = new StoredMessage
            {
                Id = Messages.Count + 1, Sender = sender, Recipient = recipient, Body = body, CustomerId = customerId,
                Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };
            Messages.Add(message);
            return message;
        }

        private class StoredMessage
        {
            public int Id { get; set; }
            public string Sender { get; set; }
            public string Recipient { get; set; }
            public string Body { get; set; }
            public int CustomerId { get; set; }
            public string Date { get; set; }
        }
    }
}
