/*
 * A BossX3 beam segment. While a collider tagged Player stays inside it, it reports to the parent
 * boss, which decides whether this kills.
 */
using UnityEngine;

public class BossX3Beam : MonoBehaviour {

    private BossX3 _bossX3;
    private BossX3 BossX3 {
        get {
            if(_bossX3 == null) {
                _bossX3 = transform.parent.GetComponent<BossX3>();
            }
            return _bossX3;
        }
    }

	void Start () {
        
	}
	
    void OnTriggerStay(Collider collider) {
        if(collider.tag == "Player") {
            BossX3.BeamDamagedDIR();
        }
    }
}
