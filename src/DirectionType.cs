/*
 * Four facing directions. Tutorial offsets its pop-up horizontally for Left or Right and
 * vertically for Up or Down.
 */
using UnityEngine;

public enum DirectionType
{
	Right,
	Left,
	Up,
	Down
}
