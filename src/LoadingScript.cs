/*
 * Component of the loading scene: on its second Update it loads the scene named by PlayerPrefs GoTo (default "menu").
 */
using UnityEngine;

public class LoadingScript : MonoBehaviour
{
	private int _updateCount;
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if (++_updateCount == 2)
			Application.LoadLevel(PlayerPrefs.GetString(PlayerPrefsKeys.GoTo.ToString(), "menu"));
	}
}
