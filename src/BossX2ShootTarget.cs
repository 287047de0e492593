/*
 * A pooled marker that only draws a target icon gizmo at its position. Activate and Deactivate
 * toggle the GameObject and IsActive, and Deactivate hands the object back to the reusable-object
 * factory, or destroys it when there is no factory.
 */
using UnityEngine;
using FrozenFramework.ReusableObject;

public class BossX2ShootTarget : MonoBehaviour, IReusableObject<ReusableObjectType> {
	
	void OnDrawGizmos() { 
		Gizmos.DrawIcon(transform.position, "targetHorn.png", false);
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
        get { return ReusableObjectType.BossX2ShootTarget; }
    }

    public bool IsActive {
        get;
        private set;
    }
    #endregion
}
