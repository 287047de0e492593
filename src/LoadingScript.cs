/*
 * Component whose Start and Update hooks are empty, so it does nothing at runtime.
 */
using UnityEngine;

public class LoadingScript : MonoBehaviour
{
	private int _firstUpdate;
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
