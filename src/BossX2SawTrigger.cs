/*
 * Acts as the saw's launch point: when the player enters it, it tells the boss to launch the saw
 * and move on to the next saw state, which relocates this trigger. The boss is found once by the
 * object name "BossX2" and cached. It draws a "saw.png" gizmo icon. Deactivate parks it at
 * (0,0,-200) and pools or destroys it.
 */
using UnityEngine;
using FrozenFramework.ReusableObject;
using System;

public class BossX2SawTrigger : MonoBehaviour, IReusableObject<ReusableObjectType> {
	
	private BossX2 _bossX2;
	
	private BossX2 BossX2 {
		get {
			if (_bossX2 == null) {
				_bossX2 = GameObject.Find("BossX2").GetComponent<BossX2>(); 
			}
			return _bossX2;
		}
	}
	
	public void
	OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Player")
		{
			BossX2.ChangeSawState ();
		}
	}

	public void
	OnTriggerExit(Collider collider)
	{
	}

	void
	OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "saw.png", false);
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
			return ReusableObjectType.BossX2SawTrigger;
		}
	}
	
	public bool 
	IsActive {
		get;
		private set;
	}
}
