// Stand-in for EZ GUI's UIProgressBar: keeps its fill Value (0..1) as state.
using System;

public class UIProgressBar : AutoSpriteControlBase
{
	float _value;

	public float Value
	{
		get { return _value; }
		set { _value = Math.Clamp(value, 0f, 1f); }
	}
}
