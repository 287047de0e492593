// Stand-in for EZ GUI's AutoSpriteBase: plays its named animations on real time
// (Time.realtimeSinceStartup, so also while timeScale is 0). A non-looping one ends after its duration
// and then calls the anim-complete delegate; a looping one runs until stopped. An unknown name or
// index changes nothing. Time passes only while the object is active (Update runs).
using System;
using UnityEngine;

public class AutoSpriteBase : SpriteBase
{
	public UVAnimation[] animations = new UVAnimation[0];
	UVAnimation _curAnim;

	// Host: appends an animation (what the art's animation list holds in a real scene).
	public void AddAnim(string name, bool loop = false, float duration = 0.5f)
	{
		var anim = new UVAnimation(name, loop, duration);
		anim.index = animations.Length;
		Array.Resize(ref animations, animations.Length + 1);
		animations[anim.index] = anim;
	}

	public UVAnimation GetCurAnim()
	{
		return _curAnim;
	}

	public void PlayAnim(int index)
	{
		if (index >= 0 && index < animations.Length)
			Play(animations[index]);
	}

	public void PlayAnim(string name)
	{
		foreach (UVAnimation anim in animations)
		{
			if (anim.name == name)
			{
				Play(anim);
				return;
			}
		}
	}

	void Play(UVAnimation anim)
	{
		_curAnim = anim;
		elapsed = 0;
		lastTime = Time.realtimeSinceStartup;
		animating = true;
		paused = false;
	}

	void OnEnable()
	{
		lastTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		if (!animating)
			return;
		float now = Time.realtimeSinceStartup;
		elapsed += now - lastTime;
		lastTime = now;
		if (_curAnim.loop || elapsed < _curAnim.duration)
			return;
		animating = false;
		if (animCompleteDelegate != null)
			animCompleteDelegate(this);
	}
}
