/*
 * Holds one pooled wall tile on draw layer -40. Activate caches the sprite and camera, records a
 * camera reference and base position only if none is set, and shows the sprite. Its position and
 * parent come from WallBackgroundManager, which raises and places the tiles before activating
 * them.
 */
using UnityEngine;
using System;
using FrozenFramework;
using FrozenFramework.ReusableObject;

public class WallBackground : MonoBehaviour, IReusableObject<ReusableObjectType>
{
	/// <summary>
	/// Fixed layer applied to every tile on Activate.
	/// </summary>
	private int _drawLayer = -40;
	
	/// <summary>
	/// Recorded on Activate and cleared on Deactivate.
	/// </summary>
	public Vector3? _camRef;
	public Vector3? _basePosition;
	
	private PackedSprite _sprite;
	private Transform _mainCamera;

	private bool _isHidden;

	//==========================================================================================================
	// 
	// Default Environment Parallax Behaviour
	//
	//==========================================================================================================
	
	private void Start()
	{
		if (Application.loadedLevelName != "gameplay") Activate();
	}

	private void Update()
	{
		
	}
	
    //==========================================================================================================
    //
    // Reusables implementation
    //
    //==========================================================================================================

    //------------------------------------------------------------------------------
    public void Activate()
	{
        gameObject.active = true;
		IsActive = true;

		if(_sprite == null)
		{
			_sprite = GetComponent<PackedSprite>();
		}
		
		if(_mainCamera == null)
		{
			_mainCamera = Camera.mainCamera.transform;
		}
		
		_sprite.drawLayer = _drawLayer;
		if(!_camRef.HasValue)
		{
			_camRef = Camera.mainCamera.transform.position;
		}
		if(!_basePosition.HasValue)
		{
			_basePosition = transform.position;
		}
		_sprite.Hide(false);
		_isHidden = false;
		_sprite.SetDrawLayer(_sprite.drawLayer);
    }

    //------------------------------------------------------------------------------
    public void Deactivate()
	{
		_sprite.Hide(true);
        // Parked at z -200, then returned to the pool; the cleared references are captured fresh
        // on the next Activate.
        transform.position = new Vector3(0, 0, -200);

        // IReusables
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
		
		gameObject.active = false;

		_camRef = null;
		_basePosition = null;
		_isHidden = true;
    }

    //------------------------------------------------------------------------------
    public ReusableObjectType Type
	{
		get
		{
			return ReusableObjectType.WallBackground;
		}
	}

    //------------------------------------------------------------------------------
    public bool IsActive { get; private set; }
}
