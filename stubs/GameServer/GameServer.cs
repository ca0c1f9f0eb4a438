// Stands in for the game's server (not Unity, not the game): a small HTTP server on 127.0.0.1 that
// answers what the game's own MultiplayerWWW and MultiplayerGame send, from data kept in memory that
// a test gives it. It answers leaderboards, the newsletter flag, the gifted items (add_sku_items),
// the config values, and relays a match's messages between its seats. Tests start and stop it
// in-process; the port is a setting (constructor argument; 0 picks a free port).
//
// Requests (query values are plain; answers are text or JSON):
//   GET  /leaderboard?kind=player|clan&type=T&period=P&own=0|1&account=A
//        -> {"type":T,"pastPeriodMin":YYYYMM,"pastPeriodMax":YYYYMM,"rows":[{account_id,playerName,position,points,gamesCnt}]}
//   POST /newsletter?account=A&agree=0|1          stores the flag
//   GET  /add_sku_items?account=A                  -> the account's gift list (';'-separated)
//   POST /add_sku_items/reset?account=A            clears it
//   GET  /config                                   -> the config values, one "key=value" a line
//   POST /match/<id>/<seat>                        body: one message; appended to the match
//   GET  /match/<id>?seat=S&from=N                 -> "next M", then "<seat>\t<message>" lines of the
//                                                     other seats, from message index N on, in order
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace StandIn
{
	public class GameServer : IDisposable
	{
		public class ScoreRow
		{
			public uint account_id;		// the clan's id in clan lists
			public string playerName;	// the clan's name in clan lists
			public int position;		// 0 = unranked
			public int points;
			public int gamesCnt;
		}

		class Board { public bool clan; public int type, period; public ScoreRow row; }

		readonly object gate = new object();
		readonly List<Board> boards = new List<Board>();
		readonly Dictionary<uint, bool> newsletter = new Dictionary<uint, bool>();
		readonly Dictionary<uint, string> skuItems = new Dictionary<uint, string>();
		readonly Dictionary<string, List<KeyValuePair<int, string>>> matches = new Dictionary<string, List<KeyValuePair<int, string>>>();
		HttpListener listener;

		/// <summary>Config values the server answers with (e.g. a newer application version).</summary>
		public readonly Dictionary<string, string> config = new Dictionary<string, string>();
		/// <summary>How many rows a leaderboard answer holds at most (plus the asker's own row).</summary>
		public int rowsLimit = 10;
		public readonly int port;
		public string Url { get { return "http://127.0.0.1:" + port; } }

		public GameServer(int port = 0)
		{
			if(port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			this.port = port;
		}

		public GameServer Start()
		{
			listener = new HttpListener();
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			HttpListener l = listener;
			Task.Run(async () =>
			{
				while(l.IsListening)
				{
					HttpListenerContext ctx;
					try { ctx = await l.GetContextAsync(); }
					catch(Exception) { break; }
					_ = Task.Run(() => Handle(ctx));
				}
			});
			return this;
		}

		public void Stop()
		{
			if(listener == null) return;
			try { listener.Close(); } catch(Exception) { }
			listener = null;
		}

		public void Dispose() { Stop(); }

		// ---- data a test gives or reads ----

		/// <summary>A leaderboard row of the player (clan = false) or clan list of a type and period (0 = current month, else YYYYMM).</summary>
		public void AddLeaderboardRow(bool clan, int type, int period, uint id, string name, int position, int points, int gamesCnt)
		{
			lock(gate) boards.Add(new Board { clan = clan, type = type, period = period, row = new ScoreRow { account_id = id, playerName = name, position = position, points = points, gamesCnt = gamesCnt } });
		}

		public bool? GetNewsletter(uint account) { lock(gate) return newsletter.TryGetValue(account, out bool b) ? b : (bool?)null; }
		public void SetAddSkuItems(uint account, string items) { lock(gate) skuItems[account] = items ?? ""; }
		public string GetAddSkuItems(uint account) { lock(gate) return skuItems.TryGetValue(account, out string s) ? s : ""; }

		/// <summary>Appends a message of a seat to a match, as that seat's POST does.</summary>
		public void Post(string match, int seat, string message)
		{
			lock(gate)
			{
				if(!matches.TryGetValue(match, out var list)) matches[match] = list = new List<KeyValuePair<int, string>>();
				list.Add(new KeyValuePair<int, string>(seat, message));
			}
		}

		/// <summary>The match's messages so far, in order: (seat, message).</summary>
		public List<KeyValuePair<int, string>> Messages(string match)
		{
			lock(gate) return matches.TryGetValue(match, out var list) ? new List<KeyValuePair<int, string>>(list) : new List<KeyValuePair<int, string>>();
		}

		// ---- HTTP ----

		void Handle(HttpListenerContext ctx)
		{
			int status = 200;
			string answer = "";
			try
			{
				string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
				var q = ctx.Request.QueryString;
				uint account = ParseUInt(q["account"]);
				bool post = ctx.Request.HttpMethod == "POST";
				if(path == "/leaderboard" && !post)
					answer = Leaderboard(q["kind"] == "clan", ParseInt(q["type"]), ParseInt(q["period"]), q["own"] == "1", account);
				else if(path == "/newsletter" && post)
					lock(gate) newsletter[account] = q["agree"] == "1";
				else if(path == "/add_sku_items" && !post)
					answer = GetAddSkuItems(account);
				else if(path == "/add_sku_items/reset" && post)
					lock(gate) skuItems.Remove(account);
				else if(path == "/config" && !post)
					lock(gate) answer = string.Concat(config.Select(kv => kv.Key + "=" + kv.Value + "\n"));
				else if(path.StartsWith("/match/"))
				{
					string[] parts = path.Substring("/match/".Length).Split('/');
					if(post && parts.Length == 2)
					{
						string body;
						using(StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
						Post(Uri.UnescapeDataString(parts[0]), ParseInt(parts[1]), body.Replace("\n", " ").Replace("\r", " ").Replace("\t", " "));
					}
					else if(!post && parts.Length == 1)
						answer = Poll(Uri.UnescapeDataString(parts[0]), ParseInt(q["seat"]), ParseInt(q["from"]));
					else status = 404;
				}
				else status = 404;
			}
			catch(Exception e) { status = 500; answer = e.Message; }
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(answer);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "text/plain; charset=utf-8";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
			catch(Exception) { }
		}

		string Leaderboard(bool clan, int type, int period, bool own, uint account)
		{
			List<ScoreRow> rows;
			int min = 0, max = 0;
			lock(gate)
			{
				// The paging bounds are the oldest and newest past months held for this list.
				foreach(Board b in boards)
					if(b.clan == clan && b.type == type && b.period != 0)
					{
						if(min == 0 || b.period < min) min = b.period;
						if(b.period > max) max = b.period;
					}
				List<ScoreRow> all = boards.Where(b => b.clan == clan && b.type == type && b.period == period).Select(b => b.row)
					.OrderBy(r => r.position == 0 ? int.MaxValue : r.position).ToList();
				rows = all.Take(rowsLimit).ToList();
				ScoreRow mine = all.FirstOrDefault(r => r.account_id == account);
				if(own && account != 0 && mine != null && !rows.Contains(mine)) rows.Add(mine);
			}
			return JsonSerializer.Serialize(new Dictionary<string, object> {
				{ "type", type }, { "pastPeriodMin", min }, { "pastPeriodMax", max }, { "rows", rows } },
				new JsonSerializerOptions { IncludeFields = true });
		}

		string Poll(string match, int seat, int from)
		{
			StringBuilder sb = new StringBuilder();
			lock(gate)
			{
				List<KeyValuePair<int, string>> list = matches.TryGetValue(match, out var l) ? l : new List<KeyValuePair<int, string>>();
				sb.Append("next ").Append(list.Count).Append('\n');
				for(int i = Math.Max(from, 0); i < list.Count; i++)
					if(list[i].Key != seat) sb.Append(list[i].Key).Append('\t').Append(list[i].Value).Append('\n');
			}
			return sb.ToString();
		}

		static int ParseInt(string s) { return int.TryParse(s, out int v) ? v : 0; }
		static uint ParseUInt(string s) { return uint.TryParse(s, out uint v) ? v : 0; }
	}
}
