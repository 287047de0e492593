/*
 * Moves a horn projectile that the boss fires. Reset gives it a speed, a heading and a target.
 * Each step it flies along its heading, turning toward the target until aligned, then goes
 * straight; it is pooled again after 500 steps. Touching the player kills the player. After a
 * shield hit it drops under gravity with its collider off until it is fast enough to be removed.
 */
using UnityEngine;
using FrozenFramework.ReusableObject;

public class BossX2Horn : MonoBehaviour, IReusableObject<ReusableObjectType> {
	
	private PackedSprite _sprite;
	private string _myAnim;
	private float _speed = 1;
	private Vector3 _shootTarget;
	private bool _rotationDone;
	/// <summary>
	/// Counts flight steps for the 500-step lifetime.
	/// </summary>
	private int _count;

	private bool _killedByShield;
	private Vector3 _vectorSpeed;
	public void Start() {
		if (Application.loadedLevelName != "gameplay"){
			Activate ();
		}
	}
	
	public void 
	FixedUpdate() 
	{
		if (IsActive) 
		{
			// Gravity adds to the velocity each step. The velocity starts at length 20 (400
			// squared), and the horn is removed once its speed passes about 44.7 (squared 2000).
			// The sprite is turned to follow the velocity.
			if (_killedByShield){
				_vectorSpeed += Physics.gravity * Time.deltaTime;
				transform.position += _vectorSpeed * Time.deltaTime;
				
				if (_vectorSpeed.sqrMagnitude > 2000){
					Deactivate();
				}
				transform.eulerAngles = new Vector3(0, 0, 180 + (Mathf.Rad2Deg * Mathf.Atan2(_vectorSpeed .y, _vectorSpeed.x)));
			}else{
				// Heading is the direction of z plus 180 degrees, so the horn moves opposite its
				// local x axis.
				Vector3 vector = new Vector3(Mathf.Cos((180 + transform.eulerAngles.z) * Mathf.Deg2Rad), Mathf.Sin((180 + transform.eulerAngles.z) * Mathf.Deg2Rad), 0);
				if (!_rotationDone){
					// diff is unsigned, so the code checks whether turning by +diff aligns within
					// 5 degrees and turns the other way if not. It turns a fifth of the gap per
					// step (40 gives 8) and snaps once the gap is under 5.
					float diff = Vector3.Angle(vector, _shootTarget - transform.position);
					float side = Vector3.Angle(new Vector3(Mathf.Cos((180 + (transform.eulerAngles.z+diff)) * Mathf.Deg2Rad), Mathf.Sin((180 + (transform.eulerAngles.z+diff)) * Mathf.Deg2Rad), 0), _shootTarget - transform.position);
					if (Mathf.Abs(side) > 5){
						diff = -diff;
					}
					if (Mathf.Abs(diff) < 5){
						_rotationDone = true;
						transform.Rotate (new Vector3(0, 0, diff));
					}else{
						transform.Rotate (new Vector3(0, 0, diff/5));
					}
				}
				transform.position += vector * _speed * Time.deltaTime;
				// The post-increment compares the old value, so removal happens on the 501st step.
				if (_count++ == 500){
					_count = 0;
					Deactivate ();
				}
			}
		}
		
	}

	/// <summary>
	/// The boss calls this after Activate; it does not change the position.
	/// </summary>
	public void
	Reset(float speed, float zAngle, Vector3 shootTarget)
	{
		_speed = speed;
		transform.eulerAngles = new Vector3 (0, 0, zAngle);
		_shootTarget = shootTarget;
		_rotationDone = false;
		_count = 0;
	}
	
	public void 
	Activate()
	{
		if(_sprite == null){
			_sprite = GetComponent<PackedSprite>();
		}
		gameObject.active = true;
		IsActive = true;
		collider.enabled = true;
		PlayAnim ("idle");
	}
	
	public void
	Deactivate()
	{
		// Clears the shield state so a reused horn starts in normal flight.
		_killedByShield = false;
		_vectorSpeed = Vector3.zero;
		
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
			return ReusableObjectType.BossX2Horn;
		}
	}
	
	public bool 
	IsActive {
		get;
		private set;
	}

	private void 
	PlayAnim(string anim)
	{
		if (_myAnim != anim) {
			_myAnim = anim;
			_sprite.PlayAnim(_myAnim);
		}
	}
	
	public void
	OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player") {
			if (GameManager.FX_X2_Haha != null){
				GameManager.FX_X2_Haha.PlayFX();
			}
			other.GetComponent<Player>().Die(Player.ActionState.DieByX2Horn);
		}
	}

	/// <summary>
	/// Only the first hit counts; it launches the horn away from dirPosition at speed 20 and
	/// disables the collider, so it can no longer hit the player.
	/// </summary>
	public void
	KilledByShield(Vector3 dirPosition)
	{
		if (!_killedByShield){
			collider.enabled = false;
			_killedByShield = true;
			_vectorSpeed = (transform.position - dirPosition).normalized * 20;
		}
	}
}
