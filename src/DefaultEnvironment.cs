/*
 * Shows a pooled scenery sprite with parallax. Activate fixes a camera reference and base position
 * once and rounds an odd draw layer away from zero to the next even one. It then either hands the
 * transform to the GameManager's parallax group for that layer or, with no GameManager, keeps its
 * own factor of -layer/50, which Update applies. SetMemento, run before Activate, supplies
 * position, layer, scale and camera reference, and tints background layers. Deactivate clears the
 * references so the next Activate captures fresh ones.
 */
using UnityEngine;
using System;
using FrozenFramework;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;

public class DefaultEnvironment : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
	/// <summary>
	/// Returned by Type, so one component serves many kinds of scenery.
	/// </summary>
	public ReusableObjectType _reusableObjectType;
	public int _drawLayer;
	/// <summary>
	/// Null until Activate or SetMemento sets it; Deactivate clears it.
	/// </summary>
	public Vector3? _camRef;
	public Vector3? _basePosition;
	
	private PackedSprite _sprite;
	private Transform _myTransform;
	private Transform _mainCamera;

	/// <summary>
	/// Stays NaN when the GameManager handles parallax; only Update reads it, and only when there
	/// is no GameManager.
	/// </summary>
	private float _factor = float.NaN;
	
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
		if(!GameManager.HaveInstance)
		{
			// Moves by the camera's offset from _camRef times _factor, with z fixed at 10; layer
			// -4 gives a factor of 0.08, so a 10-unit camera move shifts the sprite 0.8.
			Vector3 newPos = _basePosition.Value + ((_mainCamera.position - _camRef.Value) * _factor);
			newPos = new Vector3(newPos.x, newPos.y, 10);
			// Moves under 0.01 are skipped.
			if(Vector3.Distance(newPos, _myTransform.position) > .01f)
			{
				_myTransform.position = newPos;
			}
		}
		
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

		if(_myTransform == null)
		{
			_myTransform = transform;
		}
		
		if(_mainCamera == null)
		{
			_mainCamera = Camera.mainCamera.transform;
		}
		
		if(_sprite == null)
		{
			_sprite = GetComponent<PackedSprite>();
		}
		
		_sprite.drawLayer = _drawLayer;
		if(!_camRef.HasValue)
		{
			_camRef = _mainCamera.position;
		}
		if(!_basePosition.HasValue)
		{
			_basePosition = transform.position;
		}
		
		int layer = _drawLayer;
		// Example: -3 becomes -4, 5 becomes 6 and even layers stay, so -3 and -4 share one
		// parallax speed.
		if(Mathf.Abs(_drawLayer) % 2 == 1)
		{
			if(_drawLayer <= 0) {layer--;}
			else {layer++;}
		}
		
		if(GameManager.HaveInstance) GameManager.AddTransformToParallaxGroup(transform, layer);
		else
		{
			_factor = -layer/50f;
		}
		
		_sprite.Hide(false);
		_isHidden = false;
		_sprite.SetDrawLayer(_sprite.drawLayer);
		// Starts the first animation only when the sprite has any.
		if(_sprite.animations.Length > 0) { _sprite.PlayAnim(0); }
    }

    //------------------------------------------------------------------------------
    public void Deactivate()
	{
		_sprite.Hide(true);
		_isHidden = true;
        transform.position = new Vector3(0, 0, -200);

        // IReusables
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
		
		gameObject.active = false;

		_camRef = null;
		_basePosition = null;
    }

    //------------------------------------------------------------------------------
    public ReusableObjectType Type
	{
		get
		{
			return _reusableObjectType;
		}
	}

    //------------------------------------------------------------------------------
    public bool IsActive { get; private set; }

    //==========================================================================================================
    //
    // IOriginator
    //
    //==========================================================================================================

    //------------------------------------------------------------------------------
    public void SetMemento(IMemento memento)
	{
		DefaultEnvironmentMemento m = (DefaultEnvironmentMemento)memento;
        transform.position = new Vector3(m.X, m.Y, m.Z);
		_basePosition = transform.position;
        transform.eulerAngles = new Vector3(m.RotationX, m.RotationY, m.RotationZ);
        name = m.Name;
		_drawLayer = m.DrawLayer;
		// The z comes from the camera's current position; Update overwrites z anyway.
		_camRef = new Vector3(m.CamRef[0], m.CamRef[1], Camera.mainCamera.transform.position.z);
		transform.localScale = new Vector3(m.Scale[0], m.Scale[1], 1);
		
		if(_sprite == null)
		{
			_sprite = GetComponent<PackedSprite>();
		}
		if(_drawLayer < 0)
		{
			// Darker the further back the layer: layer -10 gives 0.83. Package 1 and the listed
			// types get that gray, package 2 gets green at that strength, and other packages keep
			// their current color.
			float colorBase = 0.9f + (_drawLayer * 0.007f);
			bool isWhite = (Type == ReusableObjectType.Escotilha01 ||
						    Type == ReusableObjectType.Ralo01 ||
						    Type == ReusableObjectType.Window01 ||
			                Type == ReusableObjectType.Window02 ||
			                Type == ReusableObjectType.Arrow ||
			                Type == ReusableObjectType.ArrowSupport ||
			                Type == ReusableObjectType.Hold ||
							Type == ReusableObjectType.HoldBig ||
			                Type == ReusableObjectType.LightSign01
						    );
			
			if(GameManager.LevelManager.SelectedPackage == 1 || isWhite)
			{		
				_sprite.color = new Color(colorBase, colorBase, colorBase, 1);
			}
			else if(GameManager.LevelManager.SelectedPackage == 2)
			{
				_sprite.color = new Color(0, colorBase, 0, 1);
			}
		}
		else
		{
			// Layers 0 and above are untinted.
			_sprite.color = new Color(1, 1, 1, 1);
		}
    }

    //------------------------------------------------------------------------------
    public IMemento CreateMemento()
	{
        // Saves the camera reference as zero, not the recorded one.
        return new DefaultEnvironmentMemento(name, transform.position, transform.rotation.eulerAngles, Type, _drawLayer, Vector3.zero, transform.localScale);
    }
	
	
}
