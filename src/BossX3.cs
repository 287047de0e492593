/*
 * Drives the third boss. While it is active, it runs alongside the player at the player's
 * horizontal speed from 25 scaled physics steps earlier, never below 6. It follows changes in
 * world gravity after a delay and randomly starts either a missile attack or a beam attack. Each
 * attack is sequenced by sprite animations: FixedUpdate starts a charge animation, and
 * AnimComplete reacts when each animation ends by launching a BossX3Missile, showing the beam
 * segments, or returning to idle. _canFire blocks new attacks until MissileExploded or
 * BeamFireEnded sets it again. Damage counts down _lives, and the end of the explosion animation
 * gives the player victory and deactivates the boss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;

public class BossX3 : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator {

    #region Private vars
    private Rigidbody _dir;
    /// <summary>
    /// Gravity the boss applies to itself with AddForce. It lags behind Physics.gravity, and its
    /// sign sets the vertical flip in FixDirection.
    /// </summary>
    private Vector3 _gravity;
    /// <summary>
    /// Countdown in seconds before the boss adopts a changed Physics.gravity.
    /// </summary>
    private float _timeToChangeGravity;
    /// <summary>
    /// Delay line of player horizontal speeds. Activate fills it with 25 entries, and each scaled
    /// physics step removes one entry and appends one, so it always holds 25.
    /// </summary>
    private Queue<float> _queue;    
    private Transform _launch;
    private PackedSprite _sprite;
    private BossX3Missile _missile;
    /// <summary>
    /// True from the start of a beam charge until BeamFireEnded. While it is set, the boss does not
    /// follow a gravity change.
    /// </summary>
    private bool _inBeam;
    /// <summary>
    /// True only while the beam is firing. BeamDamagedDIR kills the player only in this window.
    /// </summary>
    private bool _inBeamFire;
    private bool _isDead;    
    private float _waitToBeam;
    private float _waitToMissile;   
    /// <summary>
    /// Asks Update to reset the sprites and hide the beams on the next frame.
    /// </summary>
    private bool _hideNextUpdate;    
    private PackedSprite[] _beams;
    private PackedSprite _beamCharge;
    #endregion
    #region Public vars
    public GameObject _bossX3MissilePrefab;          
    #endregion
    #region Parameters vars    
    /// <summary>
    /// Damage kills the boss only when this drops below zero, so with 5 the boss survives five hits
    /// and dies on the sixth (5, 4, 3, 2, 1, 0, then -1).
    /// </summary>
    public int _lives = 5;
    private bool _canFire = true;    
    #endregion

    void Start() {
        // When no GameManager instance exists, the boss activates itself on Start; otherwise
        // activation is left to whoever raises it.
        if(!GameManager.HaveInstance) {
            Activate();
        }
    }
	
	/// <summary>
	/// Picks the next step from the name of the animation that just finished. Damage goes back to
	/// idle, explosion ends the fight, missileCharge launches a missile, beamCharge starts firing,
	/// and beamFire closes the beam.
	/// </summary>
	private void AnimComplete(SpriteBase sprite) {
        if(_sprite.GetCurAnim().name == "damage") {
            _sprite.PlayAnim("idle");
        } else if(_sprite.GetCurAnim().name == "explosion") {
            // Until this point the game is finished
            GameObject.Find("Player").GetComponent<Player>().BossVictory();
            Deactivate();
        } else if(_sprite.GetCurAnim().name == "missileCharge") {
            // The missile is instantiated directly rather than raised from the factory, and its
            // own explode animation destroys it.
            _missile = ((GameObject)Instantiate(_bossX3MissilePrefab)).GetComponent<BossX3Missile>();
            // Aims from the Launch child toward the player's position at this moment. The boss's x
            // velocity is passed on and added to the missile's motion.
            _missile.Reset(_launch.transform.position, _dir.transform.position, rigidbody.velocity.x, this);
            _sprite.PlayAnim("idle");
        } else if(_sprite.GetCurAnim().name == "beamCharge") {
            _sprite.PlayAnim("beamFire");
            if(GameManager.FX_X3_BeamFire != null) {
                GameManager.FX_X3_BeamFire.PlayFX();
            }
            // Shows all 14 beam segments. From here until BeamFireEnded, any segment the player
            // stays in kills through BeamDamagedDIR.
            for(int i=0; i<_beams.Length; i++) {
                _beams[i].Hide(false);
                _beams[i].PlayAnim("idle");
            }        
            _inBeamFire = true;            
        } else if(_sprite.GetCurAnim().name == "beamFire") {
            // Two-second cooldown before another beam can start.
            _waitToBeam = 2.0f;            
            _sprite.PlayAnim("idle");
            BeamFireEnded();
        }
    }
    
    void FixedUpdate() {
        // Move only when the boss is on
        if(IsActive) {
            // The player's rigidbody is looked up by name once, on the first active step.
            if(_dir == null) { _dir = GameObject.Find("Player").rigidbody; }
            
            // While the game is locked, the boss neither moves nor advances any timer.
            if(GameManager.HaveInstance && GameManager.IsLocked) {
                return;
            }
            
            // Boss speeak
            if(Random.value < 0.001f) {
                if(GameManager.FX_X3_Speak != null) {
                    GameManager.FX_X3_Speak.PlayFX();
                }
            }
            
            // Equilibrate boss speed
            float cameraLimitRight = (Camera.mainCamera.transform.position.x - (GameManager.ScreenWidth / 3.2f));
            float distance = cameraLimitRight - transform.position.x;
            // Movement runs only at normal time scale. At any other scale the queue is not
            // rotated, so the speed history pauses too.
            if(Time.timeScale == 1) {
                // Example: if the player moved at 9 twenty-five steps ago the boss moves at 9; if
                // that value was 4, it moves at 6.
                rigidbody.velocity = new Vector3(Mathf.Max(6.0f , _queue.Dequeue()), rigidbody.velocity.y, 0);
                _queue.Enqueue(_dir.rigidbody.velocity.x);
                // The force used is the lagged _gravity, which can differ from world gravity
                // during the delay.
                rigidbody.AddForce(_gravity);
            }
            
            // Boss gravity control ( Only when is not damaged or exploding )
            if(Physics.gravity != _gravity && _timeToChangeGravity <= 0) {
                _timeToChangeGravity = 0.6f;
            }
            // A dead boss never changes gravity or flips.
            if(!_isDead) {
                if(_timeToChangeGravity > 0.0f || _gravity != Physics.gravity) {
                    _timeToChangeGravity -= Time.deltaTime;
                    // While a beam is active the countdown runs out unused, and the check above
                    // restarts it at 0.6 s, so the boss follows gravity up to 0.6 s after the beam
                    // ends.
                    if(_timeToChangeGravity <= 0.0f && !_inBeam) {
                        _timeToChangeGravity = 0.0f;
                        _gravity = Physics.gravity;
                        FixDirection();
                    }
                }
            }

            // Ready laser after being in a position
            if(_waitToBeam > 0) {
                _waitToBeam -= Time.deltaTime;
            }
            
            // Ready missile after missile destroyed
            if(_waitToMissile > 0) {
                _waitToMissile -= Time.deltaTime;
            }

            // Execuate attack if posible and not dead (Randomly)
            if(_canFire && !_isDead && Random.value < 0.03f) {
                if(Random.value < 0.5f) {
                    if(_waitToMissile <= 0) {
                        _canFire = false;
                        if(GameManager.FX_X3_MissileAlert != null) {
                            GameManager.FX_X3_MissileAlert.PlayFX();
                        }
                        _sprite.PlayAnim("missileCharge");
                    }
                } else {
                    // The beam needs the boss almost still vertically (|velocity.y| < 0.06) and
                    // its cooldown finished.
                    if(Mathf.Abs(rigidbody.velocity.y) < 0.06f && _waitToBeam <= 0) {
                        _canFire = false;
                        _inBeam = true;
                        if(GameManager.FX_X3_BeamAlert != null) {
                            GameManager.FX_X3_BeamAlert.PlayFX();
                        }
                        _sprite.PlayAnim("beamCharge");
                        _beamCharge.Hide(false);
                        _beamCharge.PlayAnim("charge");
                    }
                }
            }
        }
    }
    
    void Update() {
        // Hide object only in the next update to be sure that all animation are finally stopped
        if(IsActive && _hideNextUpdate) {
            FixDirection();
            _hideNextUpdate = false;
            // A dead boss keeps its explosion animation, because the end of that animation
            // triggers victory.
            if(!_isDead) {
                _sprite.PlayAnim("idle");
            }
            // Every beam segment is stopped and hidden after any request, including the one made
            // by Activate.
            for(int i=0; i<_beams.Length;i++) {
                _beams[i].RevertToStatic();
                _beams[i].Hide(true);
            }
        }
    }

    /// <summary>
    /// Called by the missile when it explodes. It allows the next attack and drops the reference.
    /// </summary>
    public void MissileExploded() {
        _canFire = true;
        _missile = null;
    }
    
    /// <summary>
    /// After death, _lives stays negative, so later hits match neither branch and have no effect.
    /// </summary>
    public void Damage() {
        _lives--;
        if(_lives < 0 && !_isDead) {
            // Die
            _isDead = true;
            _hideNextUpdate = true;
            if(GameManager.HaveInstance) {
                GameManager.FX_X3_Death.PlayFX();
                GameManager.FX_X3_MissileAlert.StopFX();
                GameManager.FX_X3_BeamAlert.StopFX();
            }
            // A missile still in flight is blown up as well. Its Explode calls back
            // MissileExploded, which clears _missile.
            if(_missile != null) {
                _missile.Explode();
            }
            _sprite.PlayAnim("explosion");
            // X3 can't be collisionate when is destroyed.
            gameObject.collider.enabled = false;
        } else if(_lives >= 0) {
            if(GameManager.FX_X3_Damage != null) {
                GameManager.FX_X3_Damage.PlayFX();
            }
            // Damaged
            if(_sprite.GetCurAnim() != null &&
                _sprite.GetCurAnim().name != "missileCharge" &&
                _sprite.GetCurAnim().name != "beamCharge" &&
                _sprite.GetCurAnim().name != "beamFire") {
                _sprite.PlayAnim("damage");
            }
        }
    }
    
    /// <summary>
    /// Ends a beam attack. It hides the charge sprite, asks Update to hide the segments and return
    /// to idle on the next frame, and allows new attacks and gravity changes again.
    /// </summary>
    public void BeamFireEnded() {
        _beamCharge.RevertToStatic();
        _beamCharge.Hide(true);
        _hideNextUpdate = true;
        _canFire = true;
        _inBeam = false;
        _inBeamFire = false;
    }

    #region IReusableObject implementation
    /// <summary>
    /// Resets the boss for a new fight. Child sprites and components are looked up only on the
    /// first activation and reused after pooling.
    /// </summary>
    public void Activate() {
        if(GameManager.HaveInstance) {
            GameManager.FX_X3_MissileAlert.StopFX();
            GameManager.FX_X3_MissileFire.StopFX();
            GameManager.FX_X3_MissileExplosion.StopFX();
            GameManager.FX_X3_BeamAlert.StopFX();
            GameManager.FX_X3_BeamFire.StopFX();
        }
        gameObject.collider.enabled = true;
        // Opening cooldowns: the beam can start after 3 s, the missile after 1 s, and gravity is
        // followed after 2 s.
        _waitToBeam = 3;
        _waitToMissile = 1.0f;
        // Starts with downward gravity whatever the world gravity is. If the world is already
        // upward, the boss flips when the 2 s countdown ends.
        _gravity = new Vector3(0, -Mathf.Abs(Physics.gravity.y), 0);
        _timeToChangeGravity = 2.0f;
        if(_queue == null) {
            _queue = new Queue<float>();
        } else {
            _queue.Clear();
        }
        // Prefilling 25 entries of 6 starts the boss at its minimum speed and keeps FixedUpdate's
        // Dequeue from ever finding the queue empty.
        for(int i = 0; i < 25; i++) {
            _queue.Enqueue(6.0f);
        }        
        if(_launch == null) {
            _launch = transform.FindChild("Launch");
        }
        if(_sprite == null) {
            _sprite = GetComponent<PackedSprite>();
            _sprite.SetAnimCompleteDelegate(AnimComplete);  
        }
        if(_beamCharge == null) {
            _beamCharge = transform.FindChild("BossX3BeamCharge").GetComponent<PackedSprite>();
            _beamCharge.Hide(true);
        }
        if(_beams == null) {
            // Expects 14 children named BossX3Beam0 to BossX3Beam13, each with a PackedSprite.
            _beams = new PackedSprite[14];
            for(int i=0; i<_beams.Length;i++) {
                _beams[i] = transform.FindChild("BossX3Beam" + i).GetComponent<PackedSprite>();
                _beams[i].Hide(true);
            }
        }
        _inBeam = false;
        rigidbody.velocity = Vector3.zero;
        _sprite.Hide(false);
        _hideNextUpdate = true;
        _canFire = true;
        _isDead = false;
        _inBeamFire = false;
        gameObject.active = true;        
        IsActive = true;
    }

    public void Deactivate() {   
        _beamCharge.RevertToStatic();
        _beamCharge.Hide(true);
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
        get { return ReusableObjectType.BossX3; }
    }

    public bool IsActive {
        get;
        private set;
    }
    #endregion

    #region IOriginator implementation
    /// <summary>
    /// Restores rotation, name, position and remaining lives. The cast throws InvalidCastException
    /// for any memento that is not a BossX3Memento.
    /// </summary>
    public void SetMemento(IMemento memento) {
        BossX3Memento mem = (BossX3Memento)memento;
        transform.eulerAngles = new Vector3(mem.RotationX, mem.RotationY, mem.RotationZ);
        name = mem.Name;
        transform.position = new Vector3(mem.X, mem.Y, mem.Z);
        _lives = mem.Lives;        
    }
    
    /// <summary>
    /// Saves the same four values that SetMemento restores.
    /// </summary>
    public IMemento CreateMemento() {
        return new BossX3Memento(name, transform.position, transform.eulerAngles, _lives);
    }
    #endregion
    
    /// <summary>
    /// Flips the boss vertically to match its gravity. Downward gravity (y &lt; 0) gives a y scale
    /// of 1, and upward gravity gives -1.
    /// </summary>
    private void FixDirection() {
        float sign = -Mathf.Sign(_gravity.y);
        if(sign != transform.localScale.y) {
            transform.localScale = new Vector3(1, sign, 1);
        }    
    }

    /// <summary>
    /// Called by every beam segment on each physics step the player stays in it. It kills only
    /// while the beam is firing, not while it charges.
    /// </summary>
    public void BeamDamagedDIR() {
        if(_inBeamFire) {
            _dir.GetComponent<Player>().Die(Player.ActionState.DieByX3Beam);
        }
    }
}
