/*
 * A straight-line missile fired by BossX3. Reset places it at the launch point, aims it once at a
 * target and starts it at zero speed. FixedUpdate then accelerates it along that fixed direction
 * and adds the boss's horizontal speed. It explodes when it leaves a screen-sized rectangle around
 * the camera, when it hits anything except the boss, its beams or nuts, or when a shield hits it.
 * The finished explode animation destroys the object instead of returning it to the pool.
 */
using UnityEngine;
using FrozenFramework.ReusableObject;

public class BossX3Missile : MonoBehaviour, IReusableObject<ReusableObjectType>  {

    /// <summary>
    /// Not normalised, so a farther target makes the missile faster. For a target 10 units away,
    /// after 1 s the velocity is about 10 plus speedX.
    /// </summary>
    private Vector3 _direction;
    private float _speed = 10.0f;
    private float _acc = 1.0f;
    private float _speedX;
    private BossX3 _x3;
    private PackedSprite _sprite;
    /// <summary>
    /// Once set, movement and collisions stop until the explode animation destroys the object.
    /// </summary>
    private bool _isExplosion;
	// Use this for initialization
	void Start () {    
	}
    
    public void Reset(Vector3 position, Vector3 target, float speedX, BossX3 x3) {        
        // The sprite and animation callback are set up only on the first Reset.
        if(_sprite == null) {
            _sprite = GetComponent<PackedSprite>();
            _sprite.SetAnimCompleteDelegate(AnimComplete);
        }
        transform.position = position;        
        _direction = target - transform.position;
        // Turns the sprite to face the target, with angle 0 pointing along +x.
        transform.eulerAngles = new Vector3(0, 0, Mathf.Rad2Deg * Mathf.Atan2(_direction.y, _direction.x));
        _speed = 0;
        _speedX = speedX;
        _x3 = x3;
        _sprite.PlayAnim("idle");
        _isExplosion = false;
        Activate();
        if(GameManager.FX_X3_MissileFire != null) {
            GameManager.FX_X3_MissileFire.PlayFX();
        }
    }
    
    private void AnimComplete(SpriteBase sprite) {
        if(_sprite.GetCurAnim().name == "explode") {
            Destroy(gameObject);
        }
    }

	void FixedUpdate () {
        if(_isExplosion) {
            return;
        }
        // _speed grows by _acc per second from 0, so after t seconds it equals t times _acc.
        _speed += _acc * Time.deltaTime;               
        Vector3 mov = new Vector3(_speedX, 0, 0) + _direction * _speed;
        Vector3 dir = mov.normalized;
        transform.position += mov * Time.deltaTime;
        // Keeps the sprite facing its current path, which curves because the x offset stays
        // constant while the aimed part grows.
        transform.eulerAngles = new Vector3(0,0, Mathf.Rad2Deg * Mathf.Atan2(dir.y, dir.x));
        // Explodes once its centre is more than half the screen width or height from the camera
        // position.
        Vector3 distance = transform.position - Camera.mainCamera.transform.position;            
        if(distance.x < -GameManager.ScreenWidth/2.0f || distance.x > GameManager.ScreenWidth/2.0f ||
            distance.y > GameManager.ScreenHeight/2.0f || distance.y < -GameManager.ScreenHeight/2.0f) {
            Explode();
        }
	}
    
    void OnTriggerEnter(Collider collider) {
        if(_isExplosion) {
            return;
        }
        // The boss, its beams and nut pickups pass through without effect.
        if(collider.tag == "BossX3" || collider.tag == "BossX3Beam" || collider.tag == "Nut" ||
            collider.tag.StartsWith("GoldenNut")) {
            return;
        }
        
        // The player is killed, and the missile explodes on the same contact.
        if(collider.tag == "Player") {
            collider.gameObject.GetComponent<Player>().Die(Player.ActionState.DieByX3Missile);
        }
        Explode();
    }
    
    public void Explode() {
        // The guard makes sure the boss is notified and the effects are played only once per
        // missile.
        if(!_isExplosion) {
            _x3.MissileExploded();
            _isExplosion = true;
            _sprite.PlayAnim("explode");
            if(GameManager.FX_X3_MissileFire != null) {
                GameManager.FX_X3_MissileFire.StopFX();
            }
            if(GameManager.FX_X3_MissileExplosion != null) {
                GameManager.FX_X3_MissileExplosion.PlayFX();
            }
        }
    }
    
    #region IReusableObject implementation
    public void Activate() {
        gameObject.active = true;        
        IsActive = true;
    }
    
    public void Deactivate() {
        IsActive = false;
        gameObject.active = false;
        transform.position = new Vector3(0, 0, -200);
        if(GameManager.ReusableObjectsFactory != null) {
            GameManager.ReusableObjectsFactory.DownReusableObject(this);
        } else {
            Destroy(gameObject);
        }
    }
    
    public ReusableObjectType Type {
        get { return ReusableObjectType.BossX3Missile; }
    }
    
    public bool IsActive {
        get;
        private set;
    }
    #endregion
    
    public void KilledByShield() {
        Explode();
    }
}
