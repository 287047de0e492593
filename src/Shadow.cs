/*
 * Fading shadow sprite taken from the pool: while it is active, each FixedUpdate lowers its alpha
 * and shrinks it until it is small enough to retire itself, and its size is then put back for
 * reuse.
 */
using FrozenFramework.ReusableObject;
using UnityEngine;

public class Shadow : MonoBehaviour, IReusableObject<ReusableObjectType>
{
	private PackedSprite _packedSprite;
	private float _myWidth;
	private float _myHeight;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	public void SetColor(Color color)
	{
		_packedSprite.Color = new Color(color.r, color.g, color.b, 0.15f);
	}
	
	void FixedUpdate()
	{
		if(IsActive)
		{
			// Alpha drops 1% and size 0.1% per fixed step; starting at a width of 3, it takes
			// about 2302 steps to fall below 0.3.
			_packedSprite.Color = new Color(_packedSprite.Color.r, _packedSprite.Color.g, _packedSprite.Color.b, _packedSprite.Color.a * 0.99f);
			_packedSprite.SetSize(_packedSprite.width * 0.999f, _packedSprite.height * 0.999f);
			if(_packedSprite.width < 0.3f)
			{
				Deactivate();
			}
		}
	}

	#region IReusableObject implementation

	public void Activate()
	{
		IsActive = true;
		if (_packedSprite == null)
		{
			_packedSprite = GetComponent<PackedSprite>();
		}
		// The size at activation is kept so that Deactivate can undo the shrinking.
		_myWidth = _packedSprite.width;
		_myHeight = _packedSprite.height;
	}

	public void Deactivate()
	{
		transform.position = new Vector3(0, 0, -200);
		_packedSprite.SetSize(_myWidth, _myHeight);
		IsActive = false;
		GameManager.ReusableObjectsFactory.DownReusableObject(this);
	}
	
	public ReusableObjectType Type { get { return ReusableObjectType.Shadow; } }
	public bool IsActive { get; private set; }

	#endregion

}
