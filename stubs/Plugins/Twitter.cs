// Stand-in for the Twitter plugin: posting a status prints it; the plugin answers on the next frame.
using System;

public static class Twitter
{
	public static void Post(string status, Action onPosted)
	{
		Console.WriteLine("Twitter.Post " + status.Replace("\n", " "));
		CallbackQueue.Post(onPosted);
	}
}
