// Stand-in for the game's web server: a small HTTP server that answers the requests DataBase.cs
// sends (comm_*.php, savediary.php), serves demo.php and tutorialimages/*, and keeps players,
// missions, factories, resources, levels and game instances in memory. Every reply is computed
// from the request and what the server holds. One line per request goes to standard output.
//
//   dotnet run --project stubs/Server [-- --port N] [--data FOLDER]
//
// It answers under any base folder (http://localhost:PORT/<folder>/comm_....php) and at the site
// root, so the client's base (DataBase.cs) and the root base a hosted player switches to both
// work. GET <base>/state.json dumps what it holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace StandIn.Server
{
	public static class Program
	{
		/// The request names the server knows; the path segments before one of them are the base folder.
		static readonly string[] endpoints = {
			"comm_servercheckanddata.php", "comm_newresource.php", "comm_newmissionandresources.php",
			"comm_newfactory.php", "comm_batchupdate.php", "comm_plainupdate.php", "comm_updategameinstance.php",
			"comm_updategameinstanceplaycanceled.php", "comm_updateplayerworldclock.php", "comm_closegame.php",
			"comm_getlevel.php", "comm_updatelevel.php", "savediary.php", "demo.php", "state.json", "tutorialimages" };

		public static int Main(string[] args)
		{
			int port = 8089;
			string data = AppContext.BaseDirectory;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
				else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
				else { Console.Error.WriteLine("usage: Server [--port N] [--data FOLDER]"); return 2; }
			}
			Store store = new Store(data);
			foreach (Level l in store.Levels)
				Console.WriteLine("level " + l.Name + ": " + l.ConstraintCount + " constraints, complexity " + l.Complexity);

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://localhost:" + port + "/");
			try { listener.Start(); }
			catch (HttpListenerException e)
			{
				Console.Error.WriteLine("cannot listen on port " + port + ": " + e.Message);
				return 1;
			}
			Console.WriteLine("listening on http://localhost:" + port + "/ (any base folder), data " + Path.GetFullPath(data));
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try { Serve(store, context); }
				catch (Exception e)
				{
					Console.WriteLine("failed " + context.Request.Url.AbsolutePath + ": " + e.Message);
					try { Reply(context, 500, "text/plain", "error: " + e.Message); } catch (Exception) { }
				}
			}
		}

		static void Serve(Store store, HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string[] segments = request.Url.AbsolutePath.Trim('/').Split('/');
			int at = Array.FindIndex(segments, s => Array.IndexOf(endpoints, s) >= 0 || s.EndsWith("_prefs_save.txt"));
			if (at < 0)
			{
				Console.WriteLine("404 " + request.Url.AbsolutePath);
				Reply(context, 404, "text/plain", "not found");
				return;
			}
			string name = segments[at];
			string rest = string.Join("/", segments, at + 1, segments.Length - at - 1);
			string baseUrl = "http://" + request.Url.Authority + "/" + string.Join("/", segments, 0, at) + (at > 0 ? "/" : "");
			Dictionary<string, string> form = ReadForm(request);

			lock (store)
			{
				if (name == "tutorialimages")
				{
					byte[] image = store.TutorialImage(rest);
					Console.WriteLine("tutorialimage " + rest + (image == null ? " 404" : " " + image.Length + " bytes"));
					if (image == null) Reply(context, 404, "text/plain", "no image " + rest);
					else Reply(context, 200, "image/jpeg", image);
				}
				else if (name.EndsWith("_prefs_save.txt"))
				{
					// Only anonymous players ask for it, and the server keeps no save file for them.
					Console.WriteLine("prefsfile " + name + " 404 (no saved file for an anonymous player)");
					Reply(context, 404, "text/plain", "no saved prefs");
				}
				else if (name == "demo.php") Reply(context, 200, "text/html; charset=utf-8", store.HomePage(rest));
				else if (name == "state.json") Reply(context, 200, "application/json", store.StateJson());
				else
				{
					string answer = store.Handle(name.Replace(".php", ""), form, baseUrl);
					Reply(context, 200, answer.StartsWith("{") ? "application/json" : "text/plain; charset=utf-8", answer);
				}
			}
		}

		/// The fields of a form POST (application/x-www-form-urlencoded) and of the query string.
		static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			string query = request.Url.Query.TrimStart('?');
			string body = "";
			if (request.HasEntityBody)
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			foreach (string text in new[] { query, body })
				foreach (string pair in text.Split('&'))
				{
					if (pair == "") continue;
					int eq = pair.IndexOf('=');
					string key = Decode(eq < 0 ? pair : pair.Substring(0, eq));
					form[key] = eq < 0 ? "" : Decode(pair.Substring(eq + 1));
				}
			return form;
		}

		static string Decode(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

		static void Reply(HttpListenerContext context, int status, string type, string text)
		{
			Reply(context, status, type, new UTF8Encoding(false).GetBytes(text));
		}

		static void Reply(HttpListenerContext context, int status, string type, byte[] body)
		{
			HttpListenerResponse response = context.Response;
			response.StatusCode = status;
			response.ContentType = type;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}
	}
}
