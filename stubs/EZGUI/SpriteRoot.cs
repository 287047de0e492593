// Stand-in for EZ GUI's SpriteRoot (the base of every EZ GUI sprite and control): colour, draw layer,
// size, hidden flag and sprite-manager link are kept as plain state; nothing is drawn.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public Color color = new Color(1, 1, 1, 1);
	public int drawLayer;
	public SpriteManager manager;
	float _width = 1, _height = 1;
	bool _managed, _hidden;

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	public float width { get { return _width; } }

	public float height { get { return _height; } }

	public bool Managed
	{
		get { return _managed; }
		set { _managed = value; }
	}

	public void SetDrawLayer(int layer)
	{
		drawLayer = layer;
	}

	public void SetSize(float width, float height)
	{
		_width = width;
		_height = height;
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
