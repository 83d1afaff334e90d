// Stand-in for the game's web server and the ad server (HTTP on loopback, reached through
// http_proxy), and for the Photon cloud (the relay of Relay*.cs).
//   dotnet run --project stubs/GameServer [-- PORT]
// HTTP port: the first argument, else GAME_SERVER_PORT, else 8080.
// Relay port: the port of PHOTON_RELAY (host:port), else 5055.
using System;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = ParsePort(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), 8080);
			int relayPort = ParsePort(Environment.GetEnvironmentVariable("PHOTON_RELAY"), 5055);

			Relay.Start(relayPort);
			var game = new GameApi();
			Console.WriteLine("game server stand-in on http://127.0.0.1:" + port + "/, Photon relay on 127.0.0.1:" + relayPort);
			HttpServer.Run(port, r =>
			{
				// Any host: the game's own paths are index.php/<endpoint>; the ad server's end in index.php/<name> too.
				int i = r.Path.LastIndexOf("index.php/", StringComparison.Ordinal);
				if (i < 0) return null;
				string endpoint = r.Path.Substring(i + "index.php/".Length);
				return AdServer.Handle(endpoint, r) ?? game.Handle(endpoint, r);
			});
		}

		/// <summary>"8080" or "127.0.0.1:5055" gives the port; empty or bad gives def.</summary>
		static int ParsePort(string value, int def)
		{
			if (string.IsNullOrEmpty(value)) return def;
			return int.TryParse(value.Substring(value.LastIndexOf(':') + 1), out int p) ? p : def;
		}
	}
}
