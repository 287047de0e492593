// Stand-in for EZ GUI's UIScrollList: keeps the scroll position (0..1, clamped) and the viewable area.
using System;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	public Vector2 viewableArea;
	float _scrollPosition;

	public float ScrollPosition
	{
		get { return _scrollPosition; }
		set { _scrollPosition = Math.Clamp(value, 0f, 1f); }
	}
}
