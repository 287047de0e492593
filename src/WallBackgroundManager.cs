/*
 * Lays out and scrolls the wall background. Reset must run before ManualUpdate does anything. It
 * records the camera position as a base and raises a 5 by 5 grid of tiles spaced _width by _height
 * around it. ManualUpdate then moves the whole grid to base + (camera - base) * 0.8, so the wall
 * follows the camera at 80% of its movement.
 */
using UnityEngine;
using FrozenFramework;
using FrozenFramework.ReusableObject;

public class WallBackgroundManager : MonoBehaviour
{
	private Vector3 _basePosition;
	private Transform _mainCamera;
	
	private float _width = 28.5f; // 28,444
	private float _height = 16f;
		
	private bool _resetNextUpdate = false;
	
	private void Start()
	{
	}

	public void ManualUpdate()
	{
		if(_mainCamera == null) {return;}
		
		Vector3 camera = _mainCamera.position;
		float factor = .8f;

		if(GameManager.LevelManager.SelectedPackage == 2 &&
		   GameManager.LevelManager.TrueSelectedLevel == 30)
		{
			// Package 2, level 30 uses 0.98, which keeps the wall almost fixed to the camera.
			factor = .98f;
		}
		
		// Example: a camera 10 units right of base puts the wall 8 right, so it appears to drift
		// back 2.
		Vector3 newPos = _basePosition + ((camera - _basePosition) * factor);
		newPos = new Vector3(newPos.x, newPos.y, 10);
		if(Vector3.Distance(newPos, transform.position) > .01f)
		{
			transform.position = newPos;
		}
	}
	
	public void Reset()
	{
		_basePosition = Camera.mainCamera.transform.position;
		transform.position = new Vector3(_basePosition.x, _basePosition.y, transform.position.z);
		
		if(_mainCamera == null)
		{
			_mainCamera = Camera.mainCamera.transform;
		}
		
		// x and y run from -2 to 2, giving 25 tiles; tile (1,-1) sits at base plus (28.5, -16, 0).
		for(int x = -2; x <= 2; x++)
		for(int y = -2; y <= 2; y++)
		{
			// Rise item
			WallBackground item = (WallBackground)GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.WallBackground);
			PackedSprite sprite = item.GetComponent<PackedSprite>();
			
			if(GameManager.LevelManager.SelectedPackage == 2)
			{
				sprite.color = new Color(0,1,0,1);
			}
			else
			{
				sprite.color = new Color(1,1,1,1);
			}
			
			// Each sprite is added to the wall sprite manager only once.
			if(!sprite.Managed)
			{
				sprite.Managed = true;
				GameManager.GamePlayWallBackgroundSpriteManager.AddSprite(sprite);
			}
			if(item.transform.parent != transform) { item.transform.parent = transform; }
			item.transform.position = new Vector3(x * _width,
			                                      y * _height,
			                                      0) 
			                        + _basePosition;
										
			item.Activate();
		}
		
	}
}
