// Stand-in for the social network plugins (Twitter, Facebook): posts, follows and likes are shown in
// the output as "<network>: ..." instead of being sent.
using UnityEngine;

public static class SocialPlugin
{
	public static void Post(string network, string message)
	{
		Engine.Print(network + ": " + message);
	}

	public static void Follow(string network)
	{
		Engine.Print(network + ": follow");
	}

	public static void Like(string network)
	{
		Engine.Print(network + ": like");
	}
}
