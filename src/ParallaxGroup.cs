/*
 * Places the group at the camera position times -layer/50, keeping its z; after Config(-10), a
 * camera at x 50 puts it at x 10, and Config must come before ManualUpdate.
 */
using UnityEngine;

public class ParallaxGroup : MonoBehaviour 
{
	float _factor;
	
	private Transform _mainCamera;
	
	public void Config(int layer)
	{
		_factor = -(layer/50f);
		_mainCamera = Camera.mainCamera.transform;
	}
	
	public void ManualUpdate()
	{
		Vector3 newPos = _mainCamera.position * _factor;
		newPos = new Vector3(newPos.x, newPos.y, transform.position.z);
		if(Vector3.Distance(newPos, transform.position) > .01f)
		{
			transform.position = newPos;
		}
	}
}
