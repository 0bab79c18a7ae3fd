// Stand-in for the game's master server (masterserver.php, index.php, getfullrank.php at PlayerSettings.db_Address):
// answers the game's four HTTP requests on 127.0.0.1 from two plain data files, servers.csv and kills.csv.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MasterServerStandIn
{
    public class MasterServer
    {
        readonly TcpListener listener;
        readonly string serversFile;
        readonly string killsFile;

        // Usage: MasterServer [--port 8080] [--data <folder holding servers.csv and kills.csv>]
        public static void Main(string[] args)
        {
            int port = 8080;
            string data = Path.Combine(AppContext.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                if (args[i] == "--data")
                    data = args[i + 1];
            }
            MasterServer server = new MasterServer(port, data);
            Console.WriteLine("master server on http://127.0.0.1:" + server.Port + "/ with data in " + Path.GetFullPath(data));
            Thread.Sleep(Timeout.Infinite);
        }

        // Listens on 127.0.0.1 at that port (0: any free one) and serves requests one at a time until Stop.
        public MasterServer(int port, string dataFolder)
        {
            serversFile = Path.Combine(dataFolder, "servers.csv");
            killsFile = Path.Combine(dataFolder, "kills.csv");
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Stop()
        {
            listener.Stop();
        }

        // On a thread of its own, so that a slow client never holds up the thread pool the game's downloads run on.
        void Serve()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;     // stopped
                }
                using (client)
                {
                    try
                    {
                        Handle(client);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        // A minimal HTTP/1.1 exchange: the request line and headers in, one plain-text answer out, then close.
        void Handle(TcpClient client)
        {
            client.ReceiveTimeout = 5000;
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            string body = request.Length >= 2 && request[0] == "GET" ? Answer(request[1]) : null;
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "Not Found");
            string head = "HTTP/1.1 " + (body == null ? "404 Not Found" : "200 OK") + "\r\nContent-Type: text/plain; charset=utf-8\r\n"
                + "Content-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            stream.Write(bytes);
        }

        // The answer to "/page?query", or null for a page or action the master server does not have.
        string Answer(string target)
        {
            int q = target.IndexOf('?');
            string page = (q < 0 ? target : target.Substring(0, q)).TrimEnd('/');
            page = page.Substring(page.LastIndexOf('/') + 1);
            Dictionary<string, string> query = new Dictionary<string, string>();
            if (q >= 0)
                foreach (string pair in target.Substring(q + 1).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0)
                        query[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
            string Arg(string key) => query.TryGetValue(key, out string value) ? value : "";

            if (page == "masterserver.php" && Arg("action") == "get")
                return ServerList(Arg("version"));
            if (page == "masterserver.php" && Arg("action") == "pulse")
                return Pulse(Arg("serverid"), Arg("status"), Arg("players"));
            if (page == "index.php" && (Arg("type") == "1" || Arg("type") == "2"))
                return TopPlayers(Arg("type") == "1");
            if (page == "getfullrank.php")
                return Rank(Arg("nick"));
            return null;
        }

        // servers.csv rows: id, name, max players, type, version, ip, port, status (0 offline, else online), players.
        // The online servers of that version, each "name,players,max players,type,ip,port," (the game counts (fields - 1) / 6).
        string ServerList(string version)
        {
            StringBuilder list = new StringBuilder();
            foreach (string[] row in Rows(serversFile))
                if (row.Length >= 9 && row[4] == version && row[7] != "0")
                    list.Append(row[1] + "," + row[8] + "," + row[2] + "," + row[3] + "," + row[5] + "," + row[6] + ",");
            return list.ToString();
        }

        // Sets one registered server's status and player count; "1succes" as the game expects, else "0".
        string Pulse(string serverId, string status, string players)
        {
            if (!int.TryParse(status, out _) || !int.TryParse(players, out _))
                return "0";
            string[] lines = File.ReadAllLines(serversFile);
            for (int i = 0; i < lines.Length; i++)
            {
                string[] row = lines[i].Split(',');
                if (IsRow(lines[i]) && row.Length >= 9 && row[0].Trim() == serverId)
                {
                    row[7] = status;
                    row[8] = players;
                    lines[i] = string.Join(",", row);
                    File.WriteAllLines(serversFile, lines);
                    return "1succes";
                }
            }
            return "0";
        }

        // Up to 10 players by team deathmatch kills, this month or all time: "rank,name,kills" each, comma-joined.
        string TopPlayers(bool thisMonth)
        {
            return string.Join(",", Standings(thisMonth).Take(10).Select((p, i) => (i + 1) + "," + p.Key + "," + p.Value));
        }

        // A player's all-time place and kills, "rank,kills"; "0,0" for a player with no kills on record.
        string Rank(string nick)
        {
            List<KeyValuePair<string, int>> standings = Standings(false);
            int place = standings.FindIndex(p => p.Key == nick);
            return place < 0 ? "0,0" : (place + 1) + "," + standings[place].Value;
        }

        // kills.csv rows: player, kills, date (yyyy-MM-dd), one per match. Totals per player, most kills first.
        List<KeyValuePair<string, int>> Standings(bool thisMonth)
        {
            DateTime now = DateTime.Now;
            Dictionary<string, int> totals = new Dictionary<string, int>();
            foreach (string[] row in Rows(killsFile))
            {
                if (row.Length < 3 || !int.TryParse(row[1], out int kills)
                    || !DateTime.TryParseExact(row[2], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                    continue;
                if (thisMonth && (date.Year != now.Year || date.Month != now.Month))
                    continue;
                totals.TryGetValue(row[0], out int total);
                totals[row[0]] = total + kills;
            }
            return totals.OrderByDescending(p => p.Value).ThenBy(p => p.Key, StringComparer.Ordinal).ToList();
        }

        static IEnumerable<string[]> Rows(string file)
        {
            return File.ReadAllLines(file).Where(IsRow).Select(line => line.Split(',').Select(f => f.Trim()).ToArray());
        }

        // Blank lines and lines starting with # are comments.
        static bool IsRow(string line)
        {
            return line.Trim().Length > 0 && !line.TrimStart().StartsWith("#");
        }
    }
}
