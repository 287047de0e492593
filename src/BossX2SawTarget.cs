/*
 * Marks where the next saw attack aims. BossX2 moves it after each launch, and the editor shows it
 * as a "targetSaw.png" gizmo icon. Deactivate parks it at (0,0,-200) and returns it to the pool,
 * or destroys it when no factory exists.
 */
using System;
using UnityEngine;
using FrozenFramework.ReusableObject;

public class BossX2SawTarget : MonoBehaviour, IReusableObject<ReusableObjectType>
{
	void
	OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "targetSaw.png", false);
	}

	public void 
	Activate()
	{
		gameObject.active = true;
		IsActive = true;
	}
	
	public void
	Deactivate()
	{
		gameObject.active = false;
		transform.position = new Vector3 (0, 0, -200);
		IsActive = false;
		
		if (GameManager.ReusableObjectsFactory != null) {
            GameManager.ReusableObjectsFactory.DownReusableObject(this);
        } else {
            UnityEngine.Object.Destroy(gameObject);
        }
	}
	
	public ReusableObjectType
	Type {
		get {
			return ReusableObjectType.BossX2SawTarget;
		}
	}
	
	public bool 
	IsActive {
		get;
		private set;
	}
}
