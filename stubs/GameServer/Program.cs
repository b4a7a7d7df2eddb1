// Plain stand-in for the game's server: starts GameServer.Server from settings.json (beside the program) until Enter or Ctrl+C.
// Usage: GameServer [--settings FILE] [--port N] [--data DIR]   (a relative data folder is taken from the current directory)
using System;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string settingsFile = Path.Combine(AppContext.BaseDirectory, "settings.json");
			int port = 0;
			string data = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--settings": settingsFile = args[i + 1]; break;
					case "--port": port = int.Parse(args[i + 1]); break;
					case "--data": data = args[i + 1]; break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 1;
				}
			}

			JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip };
			using (JsonDocument settings = JsonDocument.Parse(File.ReadAllText(settingsFile), options))
			{
				JsonElement value;
				if (port == 0 && settings.RootElement.TryGetProperty("port", out value))
				{
					port = value.GetInt32();
				}
				if (data == null && settings.RootElement.TryGetProperty("data", out value))
				{
					data = value.GetString();
				}
			}

			Server server = new Server();
			server.Start(port, data ?? "data");
			Console.WriteLine("[GameServer] " + server.Url + " serving " + Path.GetFullPath(data ?? "data"));

			ManualResetEvent quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; quit.Set(); };
			if (Console.IsInputRedirected == false)
			{
				new Thread(() => { Console.ReadLine(); quit.Set(); }) { IsBackground = true }.Start();
			}
			quit.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
