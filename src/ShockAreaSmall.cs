/*
 * Pooled hazard registered as the ShockAreaSmall type. Activate shows it and starts its DefaultFX
 * sound, Deactivate stops the sound and returns it to the reusable-object factory, and Update
 * deactivates it after a level clear. Outside the gameplay scene it activates itself on Start.
 * Position, rotation and name round-trip through a BasicMemento.
 */
using UnityEngine;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;

public class ShockAreaSmall : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{	
	DefaultFX _defaultFx;
	
	void Start()
	{
		if(Application.loadedLevelName != "gameplay")
			Activate();
	}
	
	void Update ()
	{
		if(IsActive && GameManager.IsLevelClear)
			Deactivate();
	}

	public void Activate()
	{
		gameObject.active = true;
		IsActive = true;
		
		if(_defaultFx == null)
		{
			_defaultFx = GetComponent<DefaultFX>();				
		}
		_defaultFx.PlayFX();
	}
		
	public void Deactivate()
	{
		// Activate must have run first, since _defaultFx is only fetched there.
		_defaultFx.StopFX();
		IsActive = false;
		GameManager.ReusableObjectsFactory.DownReusableObject(this);
		gameObject.active = false;
	}

    public ReusableObjectType Type
    { get { return ReusableObjectType.ShockAreaSmall; } }
	public bool IsActive { get; private set; }
	
	/////////////////// IMemento
	public void SetMemento(IMemento memento)
	{	
		BasicMemento basicMemento = (BasicMemento)memento;
		
		transform.position = new Vector3(basicMemento.X, basicMemento.Y, basicMemento.Z);
		transform.eulerAngles = new Vector3(basicMemento.RotationX, basicMemento.RotationY, basicMemento.RotationZ);
		name = basicMemento.Name;
	}
		
	public IMemento CreateMemento()
	{
		// Rotation is stored as Euler angles, matching how SetMemento restores it.
		return new BasicMemento(name, transform.position, transform.rotation.eulerAngles, this.Type);
	}
}
