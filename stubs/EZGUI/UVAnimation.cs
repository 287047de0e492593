// Stand-in for EZ GUI's UVAnimation: a named sprite animation (no frames here), either looping or
// lasting `duration` seconds of real time; index is its place in the sprite's animations array.
public class UVAnimation
{
	public string name;
	public int index;
	public bool loop;
	public float duration;

	public UVAnimation(string name, bool loop = false, float duration = 0.5f)
	{
		this.name = name;
		this.loop = loop;
		this.duration = duration;
	}
}
