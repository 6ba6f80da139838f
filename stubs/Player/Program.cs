// Stand-in for the Unity player's start: boots the game and reads the player's commands from standard input.
using System;
using System.Globalization;
using System.Linq;

public static class Program
{
	public static int Main(string[] args)
	{
		Player.Boot();
		Console.WriteLine("ready: show, tap <name or path> [message], type <label> <text>, touch x y, drag x1 y1 x2 y2, pinch x y from to, twist x y radius from to, wait <seconds>, quit");
		string line;
		while ((line = Console.ReadLine()) != null) {
			var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) {
				continue;
			}
			var n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0f).ToArray();
			Console.WriteLine("> " + line.Trim());
			switch (words[0]) {
			case "show":
				Console.Write(Player.Show());
				break;
			case "tap":
				if (words.Length < 2 || !Player.Tap(words[1], words.Length > 2 ? words[2] : "OnClick")) {
					Console.WriteLine("no active object " + (words.Length > 1 ? words[1] : ""));
				}
				break;
			case "type" when words.Length >= 3:
				if (!Player.Type(words[1], string.Join(" ", words.Skip(2)))) {
					Console.WriteLine("no active label " + words[1]);
				}
				break;
			case "touch" when n.Length >= 2:
				Player.Touch(n[0], n[1]);
				break;
			case "drag" when n.Length >= 4:
				Player.Drag(n[0], n[1], n[2], n[3]);
				break;
			case "pinch" when n.Length >= 4:
				Player.Pinch(n[0], n[1], n[2], n[3]);
				break;
			case "twist" when n.Length >= 5:
				Player.Twist(n[0], n[1], n[2], n[3], n[4]);
				break;
			case "wait" when n.Length >= 1:
				Player.Wait(n[0]);
				break;
			case "quit":
				GameServerHost.Stop();
				return 0;
			default:
				Console.WriteLine("unknown command: " + line.Trim());
				break;
			}
		}
		GameServerHost.Stop();
		return 0;
	}
}
