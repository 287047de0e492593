// Stand-in for the Android Java VM bridge: there is no VM to attach to; reports success (0).
public static class JavaVM
{
	public static int AttachCurrentThread()
	{
		return 0;
	}
}
