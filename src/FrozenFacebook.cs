/*
 * Facebook for the game: hands each call on to the social plugin with the network "facebook".
 */
public class FrozenFacebook
{
	public void PostMessage(string message)
	{
		SocialPlugin.Post("facebook", message);
	}

	public void Like()
	{
		SocialPlugin.Like("facebook");
	}
}
