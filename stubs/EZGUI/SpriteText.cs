// Stand-in for EZ GUI's SpriteText (a text label): keeps its text, colour and hidden flag; the
// example's `screen` command lists the texts of active, shown labels.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = new Color(1, 1, 1, 1);
	bool _hidden;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	public void Hide(bool tf)
	{
		_hidden = tf;
	}

	public bool IsHidden()
	{
		return _hidden;
	}
}
