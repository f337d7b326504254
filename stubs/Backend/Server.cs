// Stand-in for the game's PHP server: answers the game's requests, which reach it as an HTTP proxy.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace Backend
{
	public class Server
	{
		const string SecretKey = "YOUR_SECRET_KEY";
		readonly string folder;
		readonly JsonElement data;
		readonly List<(string name, string score)> players = new List<(string, string)> ();

		Server (string folder)
		{
			this.folder = folder;
			data = JsonDocument.Parse (File.ReadAllText (Path.Combine (folder, "data.json"))).RootElement;
		}

		public static void Main (string[] args)
		{
			int port = args.Length > 0 ? int.Parse (args [0]) : 8080;
			Start (port, args.Length > 1 ? args [1] : AppContext.BaseDirectory);
			Console.WriteLine ("Game server stand-in on port " + port);
			Thread.Sleep (Timeout.Infinite);
		}

		public static void Start (int port, string folder)
		{
			var server = new Server (folder);
			var listener = new HttpListener ();
			listener.Prefixes.Add ("http://*:" + port + "/");
			listener.Start ();
			new Thread (() => {
				while (true) {
					var context = listener.GetContext ();
					(int status, byte[] body) = (500, new byte[0]);
					try {
						(status, body) = server.Answer (context.Request);
					} catch (Exception e) {
						Console.WriteLine (e);
					}
					context.Response.StatusCode = status;
					context.Response.OutputStream.Write (body);
					context.Response.Close ();
				}
			}) { IsBackground = true }.Start ();
		}

		(int, byte[]) Answer (HttpListenerRequest request)
		{
			string path = request.Url.AbsolutePath;
			NameValueCollection query = request.QueryString;
			NameValueCollection form = HttpUtility.ParseQueryString (new StreamReader (request.InputStream).ReadToEnd ());
			if (path.EndsWith ("/GameScripts/addScore.php")) {
				string name = form ["name"];
				if (Md5 (name + form ["score"] + SecretKey) != form ["hash"])
					return Reply (403, "wrong hash");
				players.Add ((name, form ["score"]));
				return Reply (200, players.Count.ToString ());
			}
			if (path.EndsWith ("/GameScripts/updateScore.php")) {
				if (Md5 (form ["name"] + form ["score"] + form ["id"] + SecretKey) != form ["hash"])
					return Reply (403, "wrong hash");
				if (IsPlayer (form ["id"]))
					players [int.Parse (form ["id"]) - 1] = (form ["name"], form ["score"]);
				return Reply (200, "updated");
			}
			if (path.EndsWith ("/GameScripts/display.php")) {
				if (Md5 (query ["id"] + SecretKey) != query ["hash"])
					return Reply (403, "wrong hash");
				var rows = players.OrderByDescending (p => double.Parse (p.score)).Take (10)
					.Select (p => new Dictionary<string, string> { ["name"] = p.name, ["score"] = p.score }).ToList ();
				if (!IsPlayer (query ["id"]))
					rows.Add (new Dictionary<string, string> { ["name"] = null });
				return Reply (200, JsonSerializer.Serialize (rows));
			}
			if (path.EndsWith ("/GameScripts/position.php")) {
				if (!IsPlayer (query ["id"]))
					return Reply (404, "no such player");
				double score = double.Parse (players [int.Parse (query ["id"]) - 1].score);
				return Reply (200, (players.Count (p => double.Parse (p.score) > score) + 1).ToString ());
			}
			if (path == "/Admin/gameScripts/getAllFeeds.php") {
				if (Md5 (query ["gameID"] + SecretKey) != query ["hash"])
					return Reply (403, "wrong hash");
				var feeds = data.GetProperty ("feeds").EnumerateArray ().Where (f => f.GetProperty ("gameID").GetString () == query ["gameID"]);
				return Reply (200, string.Concat (feeds.Select (f => f.GetProperty ("title") + "_" + f.GetProperty ("message")
					+ (f.TryGetProperty ("image", out var image) ? "_" + image : "") + ";")));
			}
			if (path == "/Admin/gameScripts/getAllAdGames.php") {
				var games = data.GetProperty ("games").EnumerateArray ().Where (g => g.GetProperty ("id").GetString () != form ["gameID"]);
				return Reply (200, JsonSerializer.Serialize (games));
			}
			if (path.StartsWith ("/Admin/")) {
				string file = Path.Combine (folder, path.Substring (1));
				return File.Exists (file) ? (200, File.ReadAllBytes (file)) : Reply (404, "no such file");
			}
			return Reply (200, "online");
		}

		bool IsPlayer (string id) => int.TryParse (id, out int n) && n >= 1 && n <= players.Count;

		static string Md5 (string s) => Convert.ToHexStringLower (MD5.HashData (Encoding.UTF8.GetBytes (s)));

		static (int, byte[]) Reply (int status, string text) => (status, Encoding.UTF8.GetBytes (text));
	}
}
