// Stand-in for the game's leaderboard server (the game_ajax.php calls of Leaderboard.cs and
// GameManager.cs): a plain HTTP server on 127.0.0.1 that keeps what is posted to it in memory and
// answers from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        readonly HashSet<string> tokens = new HashSet<string>();
        /// The adventurers sent to the leaderboard, by guid.
        readonly Dictionary<string, JObject> players = new Dictionary<string, JObject>();
        /// The full characters stored with them, by guid.
        readonly Dictionary<string, JObject> characters = new Dictionary<string, JObject>();
        readonly Dictionary<string, string> biographies = new Dictionary<string, string>();
        public const int Shown = 30;

        public string Url { get; private set; }

        public Server(int port)
        {
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                string answer;
                int status = 200;
                try { lock (gate) answer = Answer(context.Request.QueryString["a"], context.Request.QueryString.GetValues("p[]") ?? new string[0], body); }
                catch (Exception e) { answer = e.Message; status = 400; }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        string Answer(string call, string[] p, string body)
        {
            switch (call)
            {
                case "CanSendToLeaderboard": return "1";
                case "IsLeaderboardOnline": return "1";
                case "TK":
                    string token = Guid.NewGuid().ToString("N");
                    tokens.Add(token);
                    return token;
                case "PlayerToLeaderboard":
                    Spend(p[0]);
                    JObject player = JObject.Parse(body);
                    players[(string)player["guid"]] = player;
                    return "1";
                case "PlayerStore":
                    if (!tokens.Contains(p[0])) throw new InvalidOperationException("Unknown token");
                    tokens.Remove(p[0]);
                    JObject character = JObject.Parse(body);
                    characters[(string)character["guid"]] = character;
                    return "1";
                case "AddBiography":
                    var form = System.Web.HttpUtility.ParseQueryString(body);
                    biographies[form["uuid"]] = form["msg"];
                    return "1";
                case "FetchBiography": return biographies.TryGetValue(p[0], out string bio) ? bio : string.Empty;
                case "GetLdbAdventurerCount": return players.Count.ToString();
                case "GetLeaderboard": return List(players.Values, p[0]);
                case "GetLeaderboardByProfile": return List(players.Values.Where(x => (string)x["profile_guid"] == p[0]), p[1]);
                case "GetLeaderboardByProfileWSteam":
                    return List(players.Values.Where(x => (string)x["profile_guid"] == p[0] || (string)x["steam_id"] == p[1]), p[2]);
                default: throw new InvalidOperationException("Unknown call " + call);
            }
        }

        /// A token serves one adventurer: its leaderboard entry, then its full character.
        void Spend(string token)
        {
            if (!tokens.Contains(token)) throw new InvalidOperationException("Unknown token");
        }

        /// The entries ranked by a stat: "stat+" the highest first, "stat-" the lowest first.
        string List(IEnumerable<JObject> entries, string filter)
        {
            string stat = filter.TrimEnd('+', '-', ' ');
            bool highestFirst = !filter.EndsWith("-");
            Func<JObject, int> score = x => (int?)x[stat] ?? 0;
            List<JObject> all = (highestFirst ? players.Values.OrderByDescending(score) : players.Values.OrderBy(score)).ToList();
            var list = new JArray();
            foreach (JObject entry in (highestFirst ? entries.OrderByDescending(score) : entries.OrderBy(score)).Take(Shown))
            {
                var copy = (JObject)entry.DeepClone();
                copy["rank"] = (all.IndexOf(entry) + 1).ToString();
                copy["has_biography"] = biographies.ContainsKey((string)entry["guid"]) ? "1" : "0";
                list.Add(copy);
            }
            return list.ToString(Newtonsoft.Json.Formatting.None);
        }

        public void Dispose() { listener.Close(); }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using (var server = new Server(port))
            {
                Console.WriteLine("Leaderboard server at " + server.Url + " (GAME_SERVER_URL=" + server.Url + "); Ctrl+C stops it.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
