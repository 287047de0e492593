// Stand-in for EZ GUI's SpriteBase: the playing/paused state of a sprite's animation and the delegate
// called when a non-looping animation ends. The clock (real time) is kept here; AutoSpriteBase steps it.
using UnityEngine;

public class SpriteBase : SpriteRoot
{
	public delegate void AnimCompleteDelegate(SpriteBase sprite);

	protected AnimCompleteDelegate animCompleteDelegate;
	protected bool animating, paused;
	protected float elapsed, lastTime;

	public void SetAnimCompleteDelegate(AnimCompleteDelegate del)
	{
		animCompleteDelegate = del;
	}

	public bool IsAnimating()
	{
		return animating;
	}

	public void PauseAnim()
	{
		if (animating)
		{
			animating = false;
			paused = true;
		}
	}

	public void UnpauseAnim()
	{
		if (paused)
		{
			paused = false;
			animating = true;
			lastTime = Time.realtimeSinceStartup;
		}
	}

	public void StopAnim()
	{
		RevertToStatic();
	}

	public void RevertToStatic()
	{
		animating = false;
		paused = false;
	}
}
