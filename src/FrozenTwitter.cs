/*
 * Twitter for the game: hands each call on to the social plugin with the network "twitter".
 */
public class FrozenTwitter
{
	public void PostMessage(string message)
	{
		SocialPlugin.Post("twitter", message);
	}

	public void Follow()
	{
		SocialPlugin.Follow("twitter");
	}
}
