/*
 * On Start, sets this object's SpriteText to the localized string for _key.
 */
using UnityEngine;

public class AutoSetString : MonoBehaviour
{
	public StringsKeys _key;
	
	void Start () {
		GetComponent<SpriteText>().Text = Strings.Get(_key);
	}
}
