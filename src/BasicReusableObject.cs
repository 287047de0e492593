/*
 * Pooled level prop that switches itself on, parks itself out of view when retired, and saves or
 * restores its placement. Outside the "gameplay" scene Start activates it directly. Deactivate
 * moves it to z -200, clears IsActive and returns it through
 * GameManager.ReusableObjectsFactory.DownReusableObject before disabling the GameObject.
 * CreateMemento and SetMemento round-trip the name, position and Euler rotation.
 */
using UnityEngine;
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;

public class BasicReusableObject : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
	public ReusableObjectType _reusableObjectType;
	
	private PackedSprite _sprite;
	
	#region IReusableObject implementation
	void Start()
	{
		if(Application.loadedLevelName != "gameplay")
		{
			Activate();
		}
	}
	
	public void Activate()
	{
		gameObject.active = true;
		IsActive = true;
		// The PackedSprite lookup runs only on the first activation and is reused after that.
		if(_sprite == null)
		{
			_sprite = GetComponent<PackedSprite>();
		}
	}
	
	public void Deactivate()
	{
		transform.position = new Vector3(0, 0, -200);
		IsActive = false;
		GameManager.ReusableObjectsFactory.DownReusableObject(this);
		gameObject.active = false;
	}
	
	public ReusableObjectType Type 
	{ 
		get
		{
			return this._reusableObjectType;
		} 
	}
	public bool IsActive { get; private set; }
	#endregion

	#region IOriginator implementation

	public void SetMemento( IMemento memento )
	{
		var myMemento = (BasicMemento)memento;
		transform.position = new Vector3(myMemento.X, myMemento.Y, myMemento.Z);
		transform.eulerAngles = new Vector3(myMemento.RotationX, myMemento.RotationY, myMemento.RotationZ);
		name = myMemento.Name;
	}
	
	public IMemento CreateMemento()
	{
		return new BasicMemento(name, transform.position, transform.rotation.eulerAngles, Type);
	}

	#endregion
}
