/*
 * Moves the boss's saw, which in Attack sweeps most of an ellipse starting at the scene object
 * "SawPoint" and passing through a target, then in Follow homes back onto SawPoint. Reset computes
 * the ellipse and starts an attack; the sweep ending or a shield hit switches to Follow. It kills
 * the player only while the attack animation "idle" is showing, because Follow plays "off".
 */
using UnityEngine;
using FrozenFramework.ReusableObject;

public class BossX2Saw : MonoBehaviour, IReusableObject<ReusableObjectType> {
	private enum State{
		Attack,
		Follow
	}
	public enum Rotation{
		CW,
		CCW
	}
	
	private PackedSprite _sprite;
	private string _myAnim;

	private float _time;
	private float _angle;
	/// <summary>
	/// Semi-axes: _a runs along the SawPoint-to-target line (made negative in Reset), and _b runs
	/// across it.
	/// </summary>
	private float _a = 20;
	private float _b = 7;
	private Vector3 _center;
	private Rotation _rotation;
	private float _speed = 1.4f;
	private Transform _sawPoint;
	private State _myState;

	/// <summary>
	/// Looked up once by name and cleared in Deactivate, so a reused saw finds SawPoint again.
	/// </summary>
	private Transform SawPoint {
		get {
			if(_sawPoint == null){
				_sawPoint = GameObject.Find("SawPoint").transform;
			}
			return _sawPoint;
		}
	}
	
	private void Start() {
		if (Application.loadedLevelName != "gameplay"){
			Activate ();
		}
	}
	
	private void
	FixedUpdate()
	{
		if (IsActive) {
			switch (_myState){
			case State.Attack:
				DoAttack ();
				break;
			case State.Follow:
				DoFollow ();
				break;
			}
		}
	}
	
	private void
	DoAttack()
	{
		PlayAnim ("idle");
		
		switch (_rotation) {
		case Rotation.CW:
			_time -= Time.deltaTime * _speed;
			break;
		case Rotation.CCW:
			_time += Time.deltaTime * _speed;
			break;
		}

		if (Mathf.Abs(_time) > Mathf.PI * 1.8){
			_myState = State.Follow;
			return;
		}
		//elipse
		float temp_x = _a * Mathf.Cos(_time);
		
		float temp_y = _b * Mathf.Sin(_time);
		
		//rot(-angle)
		transform.position = new Vector3(temp_x*Mathf.Cos(_angle) - temp_y*Mathf.Sin(_angle) + _center.x,
		                                   	 temp_x*Mathf.Sin(_angle) + temp_y*Mathf.Cos(_angle)  + _center.y);
		
		// Spins at 400 degrees per second.
		transform.Rotate (new Vector3(0, 0, 400 * Time.deltaTime));
	}

	private void
	DoFollow()
	{
		Vector3 current = transform.position;
		Vector3 target = SawPoint.position;
		Vector3 direction = (target - current).normalized;
		// Homes at 60 units per second and snaps once within one step.
		float distance = 6 * Time.deltaTime * 10;
			
		if (Vector3.Distance (target, current) > distance) {
			transform.position += direction * distance;
		} else if (transform.position != target) {
			transform.position = target;
		}
		transform.Rotate (new Vector3(0, 0, 400 * Time.deltaTime));
		PlayAnim ("off");
	}
	
	/// <summary>
	/// With _a at minus half the distance, and _angle signed by whether the target is above or
	/// below, time 0 sits on SawPoint and time π on the target.
	/// </summary>
	public void
	Reset (Vector3 target, Rotation rotation, float b, float speed)
	{
		_speed = speed;
		_rotation = rotation;
		_b = b;
		_time = 0;
		_a = -(target - SawPoint.position).magnitude / 2;
		_angle = -Vector3.Angle (Vector3.right, target - SawPoint.position) * Mathf.Deg2Rad * Mathf.Sign (SawPoint.position.y - target.y);
		_center = (SawPoint.position + target) / 2;
		_myState = State.Attack;
	}

	public void 
	Activate()
	{
		if(_sprite == null){
			_sprite = GetComponent<PackedSprite>();
		}
		// Starts in Follow, so until Reset the saw stays on SawPoint and is harmless.
		_myState = State.Follow;
		gameObject.active = true;
		IsActive = true;
		PlayAnim ("idle");
	}
	
	public void
	Deactivate()
	{
		_sawPoint = null;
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
			return ReusableObjectType.BossX2Saw;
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
			if (_sprite == null){
				_sprite = GetComponent<PackedSprite>();
			}
			_sprite.PlayAnim(_myAnim);
		}
	}

	public void
	OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" && _myAnim == "idle") {
			if (GameManager.FX_X2_Haha != null){
				GameManager.FX_X2_Haha.PlayFX();
			}
			other.GetComponent<Player>().Die(Player.ActionState.DieByX2Saw);
		}
	}

	/// <summary>
	/// Ends an attack early by switching to Follow; a saw already following is unaffected.
	/// </summary>
	public void
	KilledByShield(Vector3 dirPosition)
	{
		if (_myState == State.Attack){
			_myState = State.Follow;
		}
	}
}
