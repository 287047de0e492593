/*
 * Keeps the GameObject holding this component alive across scene loads.
 */
using UnityEngine;
using FrozenFramework;

public class MusicMenu : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(this);
	}
}
