/*
 * Pooled trigger volume. When an object tagged Player enters its box collider, it obtains a
 * Tutorial, from the factory when a GameManager exists or else by instantiating _tutorialPrefab.
 * It then activates the Tutorial, resets it with _text and deactivates itself, so it fires once.
 * Activate deactivates it at once outside world 1. Transform, name, collider size and tip keys
 * round-trip through TutorialTriggerMemento.
 */
using UnityEngine;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;
using System;

public class TutorialTrigger : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{	
	public StringsKeys[] _text;
	public GameObject _tutorialPrefab;
		
	public void Activate()
	{
		gameObject.active = true;
		IsActive = true;
		
		if(GameManager.LevelManager.WorldId != 1)
		{
			Deactivate();
		}
	}
		
	public void Deactivate()
	{
		transform.position = new Vector3(0, 0, -200);
		IsActive = false;
		
		if(GameManager.HaveInstance)	
		{
			GameManager.ReusableObjectsFactory.DownReusableObject(this);
			gameObject.active = false;
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
    public ReusableObjectType Type
    { get { return ReusableObjectType.TutorialTrigger; } }
	public bool IsActive { get; private set; }
	
	//////////////////// IMemento
	public void SetMemento(IMemento memento)
    {	
		TutorialTriggerMemento triggerMemento = (TutorialTriggerMemento)memento;
		
		transform.position = new Vector3(triggerMemento.X, triggerMemento.Y, triggerMemento.Z);
		transform.eulerAngles = new Vector3(triggerMemento.RotationX, triggerMemento.RotationY, triggerMemento.RotationZ);
		name = triggerMemento.Name;
		// The collider size is read back from the three-element array in x, y, z order, as the
		// memento's constructor wrote it.
		GetComponent<BoxCollider>().size = new Vector3(triggerMemento.ColliderSize[0], triggerMemento.ColliderSize[1], triggerMemento.ColliderSize[2]);
		_text = triggerMemento.Text;
    }
        
	public IMemento CreateMemento()
    {
		return new TutorialTriggerMemento(name, transform.position, transform.rotation.eulerAngles, GetComponent<BoxCollider>().size, _text);
    }
	/////////////////// end IMemento
			
	//Execute a function when the tag is triggered, put this script on a BoxCollider
	void OnTriggerEnter (Collider other)
	{
		if (other.tag == "Player") //tag you want to trigger
		{
			if(GameManager.HaveInstance)
			{
				Tutorial tutorial = (Tutorial)GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.Tutorial);
				tutorial.Activate();
				// Reset uses the sprite and label that Activate caches, so this order is required.
				tutorial.Reset(_text);
			}
			else
			{
				Tutorial tutorial = ((GameObject)Instantiate(_tutorialPrefab)).GetComponent<Tutorial>();
				tutorial.Activate();
				tutorial.Reset(_text);
			}
			Deactivate();
		}
	}

}
