/*
 * A pooled trigger volume: when a collider tagged Player enters it, it switches on the shoot state
 * of the BossX2 in the scene. The boss is found by GameObject name on first use and then cached.
 * Leaving the trigger does nothing. Deactivate returns the object to the reusable-object factory,
 * or destroys it when no factory exists.
 */
using UnityEngine;
using FrozenFramework.ReusableObject;

public class BossX2ShootTrigger : MonoBehaviour, IReusableObject<ReusableObjectType> {
	
    private BossX2 _bossX2;
    private BossX2 BossX2 {
        get {
            // The name lookup runs again whenever the cached reference compares equal to null,
            // which includes after the boss object is destroyed.
            if(_bossX2 == null) {
                _bossX2 = GameObject.Find("BossX2").GetComponent<BossX2>();
            }
            return _bossX2;
        }
    }

	void OnTriggerEnter(Collider collider) {
		if(collider.tag == "Player") {
            BossX2.ChangeShootState(true);
        }
	}
	
	void OnTriggerExit(Collider collider) {
		
	}
	
	void OnDrawGizmos() { 
		Gizmos.DrawIcon(transform.position, "horn.png", false);
	}

	
    #region IReusableObject implementation
    public void Activate() {
        this.gameObject.active = true;
        IsActive = true;
    }
    
    public void Deactivate() {
        gameObject.active = false;
        // Resets the position to the fixed point (0, 0, -200) before the object is returned or
        // destroyed.
        transform.position = new Vector3(0, 0, -200);
        IsActive = false;
        if(GameManager.ReusableObjectsFactory != null) {
            GameManager.ReusableObjectsFactory.DownReusableObject(this);
        } else {
            Destroy(gameObject);
        }
    }
    
    public ReusableObjectType Type {
        get { return ReusableObjectType.BossX2ShootTrigger; }
    }
    
    public bool IsActive {
        get;
        private set;
    }
    #endregion
}
