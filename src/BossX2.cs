/*
 * Runs a boss that walks, fires horns and throws a saw, each driven by its own looping array of
 * serializable states whose index moves on each time ChangeWalkState, TrueChangeShootState or
 * ChangeSawState runs. Each move also places a trigger object, and for shooting and sawing a
 * target object, at the next state's pose. In the gameplay scene those helpers come from
 * GameManager's reusable-object factory; elsewhere they are found by name or instantiated from
 * prefabs, and the _inGame flag set in Activate picks the path. Player contact costs a life. When
 * the "die" animation completes, Deactivate hands every helper and the boss back to the pool.
 */
using System;
using UnityEngine;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;

public class BossX2 : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator {

	/// <summary>
	/// Drops by one on each player contact outside invulnerability; reaching 0 plays "die" instead
	/// of "damage".
	/// </summary>
	public int _lives = 5;
	
	/// <summary>
	/// Prefabs are instantiated only when no reusable-object factory exists.
	/// </summary>
	public UnityEngine.Object _hornPrefab;
	public UnityEngine.Object _sawPrefab;
	/// <summary>
	/// Each array is cycled with a modulo on its Length, so each needs at least one entry; walk
	/// state 0 also gives the spawn point.
	/// </summary>
	public BossX2WalkState[] _bossX2WalkState;
	public BossX2ShootState[] _bossX2ShootState;
	public BossX2SawState[] _bossX2SawState;
	
	public int _walkAt;
	public int _shootAt;
	public int _sawAt;
	
	/// <summary>
	/// Activate overwrites these, so values set in the inspector do not survive activation.
	/// </summary>
	public int _walkStateIndex;
	public int _shootStateIndex;
	public int _sawStateIndex;
	
	private PackedSprite _sprite;
	private Transform _player;
	/// <summary>
	/// Set at the top of Activate and read by every lazy helper getter, so it must be set before
	/// any getter first runs.
	/// </summary>
	private bool _inGame;
	
	/// <summary>
	/// ChangeShootState only raises these flags; the shot itself happens in the next active
	/// FixedUpdate.
	/// </summary>
	private bool _changeShootStateNextUpdate;
	private bool _doShootNextUpdate;
	
	/// <summary>
	/// Seconds of invulnerability left after a hit; the collider stays disabled while it is above
	/// zero.
	/// </summary>
	private float _invTime;
	
	private BossX2WalkTrigger _walkTrigger;
	private BossX2ShootTrigger _shootTrigger;
	private BossX2ShootTarget _shootTarget;
	
	private BossX2SawTrigger _sawTrigger;
	private BossX2SawTarget _sawTarget;
	private BossX2Saw _saw;
	
	/// <summary>
	/// Name of the last animation requested, so PlayAnim does not restart one that is already
	/// playing.
	/// </summary>
	private string _myAnim;

	/// <summary>
	/// Lazy getter, cached until Deactivate clears it: in game it takes a pooled trigger and
	/// activates it, otherwise it looks up the scene object named "BossX2WalkTrigger". The other
	/// helper getters below follow the same pattern.
	/// </summary>
	private BossX2WalkTrigger WalkTrigger {
		get {
			if (_walkTrigger == null) {
				if (_inGame) {
					_walkTrigger = (BossX2WalkTrigger) GameManager.ReusableObjectsFactory.RiseReusableObject (ReusableObjectType.BossX2WalkTrigger);
					_walkTrigger.Activate ();
				} else {
					_walkTrigger = GameObject.Find ("BossX2WalkTrigger").GetComponent<BossX2WalkTrigger> ();	
				}
			}
			return _walkTrigger;
		}
	}
	
	private BossX2ShootTrigger ShootTrigger {
		get {
			if (_shootTrigger == null) {
				if (_inGame) {
					_shootTrigger = (BossX2ShootTrigger) GameManager.ReusableObjectsFactory.RiseReusableObject (ReusableObjectType.BossX2ShootTrigger);
					_shootTrigger.Activate ();
				} else {
					_shootTrigger = GameObject.Find("BossX2ShootTrigger").GetComponent<BossX2ShootTrigger>();
				}
			}
			return _shootTrigger;
		}
	}
	
	private BossX2ShootTarget ShootTarget {
		get {
			if (_shootTarget == null) {
				if (_inGame) {
					_shootTarget = (BossX2ShootTarget) GameManager.ReusableObjectsFactory.RiseReusableObject (ReusableObjectType.BossX2ShootTarget);
					_shootTarget.Activate ();
				} else {
					_shootTarget = GameObject.Find("BossX2ShootTarget").GetComponent<BossX2ShootTarget>();
				}
			}
			return _shootTarget;
		}
	}
	
	private BossX2SawTrigger SawTrigger {
		get {
			if (_sawTrigger == null) {
				if (_inGame) {
					_sawTrigger = (BossX2SawTrigger) GameManager.ReusableObjectsFactory.RiseReusableObject (ReusableObjectType.BossX2SawTrigger);
					_sawTrigger.Activate ();
				} else {
					_sawTrigger = GameObject.Find("BossX2SawTrigger").GetComponent<BossX2SawTrigger>();
				}
			}
			return _sawTrigger;
		}
	}
	
	private BossX2SawTarget SawTarget {
		get {
			if (_sawTarget == null) {
				if (_inGame) {
					_sawTarget = (BossX2SawTarget) GameManager.ReusableObjectsFactory.RiseReusableObject (ReusableObjectType.BossX2SawTarget);
					_sawTarget.Activate ();
				} else {
					_sawTarget = GameObject.Find("BossX2SawTarget").GetComponent<BossX2SawTarget>();
				}
			}
			return _sawTarget;
		}
	}

	/// <summary>
	/// In game the pooled saw's sprite is added to the gameplay sprite manager once, with the
	/// Managed flag preventing a second add; otherwise a saw prefab is spawned at the child
	/// "SawPoint".
	/// </summary>
	private BossX2Saw Saw {
		get{
			if(_saw == null){
				if(_inGame){
					_saw = (BossX2Saw)GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.BossX2Saw);
					PackedSprite sprite = _saw.GetComponent<PackedSprite>();
					if (!sprite.Managed){
						sprite.Managed = true;
						GameManager.GamePlaySpriteManager.AddSprite(sprite);
					}
					_saw.Activate();
				}else{
					_saw = ((GameObject)Instantiate(_sawPrefab, transform.FindChild("SawPoint").transform.position, Quaternion.identity)).GetComponent<BossX2Saw>();
				}
			}
			return _saw;
		}
	}

	void 
	Start() 
	{
		// In the gameplay scene Start does nothing, and FixedUpdate stays idle until Activate is
		// called.
		if (Application.loadedLevelName != "gameplay"){
			Activate ();
		}
	}

	public void 
	FixedUpdate() 
	{	
		if (IsActive) 
		{
			// While the game manager is locked, movement, the invulnerability countdown and
			// deferred shots all pause.
			if(GameManager.HaveInstance && GameManager.IsLocked){
				return;
			}

			// Example: _invTime 1 with 0.02 s steps re-enables the collider after 50 steps.
			if(_invTime > 0){
				_invTime -= Time.deltaTime;
				if(_invTime <= 0){
					collider.enabled = true;
				}
			}

			// Runs the shot deferred by ChangeShootState, one step after the request.
			if(_changeShootStateNextUpdate){
				_changeShootStateNextUpdate = false;
				TrueChangeShootState();
			}

			// Plays a laugh with a 0.1% chance on each active step.
			if (UnityEngine.Random.value < 0.001f && GameManager.FX_X2_Haha != null){
				GameManager.FX_X2_Haha.PlayFX();
			}

			// Moves toward the current walk state's EndPosition at Speed units per second and
			// snaps when less than one step remains, so it never overshoots. Example: Speed 5 and
			// a 0.02 s step give 0.1; with 0.07 left, it snaps.
			BossX2WalkState bossX2WalkState = _bossX2WalkState[_walkStateIndex];
			Vector3 current = transform.position;
			Vector3 target = new Vector3 (bossX2WalkState.EndPosition [0], bossX2WalkState.EndPosition [1], bossX2WalkState.EndPosition [2]);
			Vector3 direction = (target - current).normalized;
			float distance = bossX2WalkState.Speed * Time.deltaTime;
			
			if (Vector3.Distance (target, current) < distance) {
				if (target != current) {
					transform.position = target;
				}
			} else {
				transform.position += direction * distance;
			}

			//Direcao do player
			Vector3 dir = transform.position - _player.position;
			// dir points from the player to the boss. With the player to the left, scale is normal
			// and z is atan2 of dir. With the player to the right, x is flipped and 180 is added,
			// so the sprite faces the player either way. The equality checks skip rewriting
			// unchanged transforms.
			if(_player.position.x < transform.position.x){

				Vector3 epa = new Vector3(1, 1, 1);
				if(transform.localScale != epa) {
					transform.localScale = epa;
				}

				epa = new Vector3(0, 0, Mathf.Rad2Deg*Mathf.Atan2(dir.y, dir.x));
				if(transform.eulerAngles != epa) {
					transform.eulerAngles = epa;
				}

			} else {

				Vector3 epa = new Vector3(-1, 1, 1);
				if(epa != transform.localScale) {
					transform.localScale = epa;
				}

				epa = new Vector3(0, 0, 180 + (Mathf.Rad2Deg*Mathf.Atan2(dir.y, dir.x)));
				if(transform.eulerAngles != epa){
					transform.eulerAngles = epa;
				}
			}
		}

	}

	/// <summary>
	/// Advances with wraparound (3 states: 2 goes to 0) and moves the walk trigger to the new
	/// state's trigger pose. Activate sets the index to -1 first, so its call lands on 0.
	/// </summary>
	public void 
	ChangeWalkState()
	{
		_walkStateIndex = (_walkStateIndex + 1 ) % _bossX2WalkState.Length;
		float[] triggerPosition = _bossX2WalkState[_walkStateIndex].TriggerPosition;
		WalkTrigger.transform.position = new Vector3 (triggerPosition[0], triggerPosition[1], triggerPosition[2]);
		WalkTrigger.transform.rotation = Quaternion.Euler (0, 0, _bossX2WalkState [_walkStateIndex].TriggerRotation);

		if (_walkStateIndex == 1 && GameManager.FX_X2_Haha != null){
			GameManager.FX_X2_Haha.PlayFX();
		}
	}

	/// <summary>
	/// Plays "shooting" now; AnimComplete returns to "walk" when it ends.
	/// </summary>
	public void 
	ChangeShootState(bool doShoot)
	{
		_doShootNextUpdate = doShoot;
		_changeShootStateNextUpdate = true;
		PlayAnim ("shooting");
	}
	/// <summary>
	/// The horn aims at ShootTarget's current position, which was placed for this state on the
	/// previous advance. The index and target move only after the shot, so reordering would aim at
	/// the next state's target.
	/// </summary>
	public void 
	TrueChangeShootState()
	{
		if (_doShootNextUpdate) {
			BossX2Horn horn;
			if(_inGame){
				horn = (BossX2Horn) GameManager.ReusableObjectsFactory.RiseReusableObject(ReusableObjectType.BossX2Horn);
				horn.transform.position = transform.FindChild ("HornPoint").transform.position;
				PackedSprite sprite = horn.GetComponent<PackedSprite> ();
				if (!sprite.Managed){
					sprite.Managed = true;
					GameManager.GamePlaySpriteManager.AddSprite(sprite);
				}
				horn.Activate();
			}else{
				horn = ((GameObject)Instantiate(_hornPrefab, transform.FindChild("HornPoint").transform.position, Quaternion.identity)).GetComponent<BossX2Horn>();
			}
			// Adding 180 when flipped means that, combined with the horn flying along its z plus
			// 180, the horn starts out heading from the boss toward the player in both facings.
			horn.Reset(_bossX2ShootState[_shootStateIndex].Speed, transform.eulerAngles.z + (transform.localScale.x == -1 ? 180:0), ShootTarget.transform.position);
			if (GameManager.FX_X2_Horn != null){
				GameManager.FX_X2_Horn.PlayFX();
			}
		}
		
		_shootStateIndex = (_shootStateIndex + 1 ) % _bossX2ShootState.Length;
		float[] triggerPosition = _bossX2ShootState[_shootStateIndex].TriggerPosition;
		ShootTrigger.transform.position = new Vector3 (triggerPosition[0], triggerPosition[1], triggerPosition[2]);
		ShootTrigger.transform.rotation = Quaternion.Euler (0, 0, _bossX2ShootState [_shootStateIndex].TriggerRotation);
		
		float[] targetPosition = _bossX2ShootState[_shootStateIndex].TargetPosition;
		ShootTarget.transform.position = new Vector3 (targetPosition[0], targetPosition[1], targetPosition[2]);
	}

	/// <summary>
	/// Unlike walk and shoot, this launches the saw with the current state before advancing, and
	/// Activate starts the index at 0 rather than -1.
	/// </summary>
	public void 
	ChangeSawState()
	{
		float[] targetPosition = _bossX2SawState [_sawStateIndex].TargetPosition;
		Saw.Reset (new Vector3 (targetPosition [0], targetPosition [1], targetPosition [2]), _bossX2SawState [_sawStateIndex].Rotation, _bossX2SawState [_sawStateIndex].B, _bossX2SawState[_sawStateIndex].Speed);
		
		_sawStateIndex = (_sawStateIndex + 1 ) % _bossX2SawState.Length;
		float[] triggerPosition = _bossX2SawState[_sawStateIndex].TriggerPosition;
		SawTrigger.transform.position = new Vector3 (triggerPosition[0], triggerPosition[1], triggerPosition[2]);
		SawTrigger.transform.rotation = Quaternion.Euler (0, 0, _bossX2SawState [_sawStateIndex].TriggerRotation);
		
		targetPosition = _bossX2SawState [_sawStateIndex].TargetPosition;
		SawTarget.transform.position = new Vector3 (targetPosition [0], targetPosition [1], targetPosition [2]);

		if (GameManager.FX_X2_Saw != null){
			GameManager.FX_X2_Saw.PlayFX();
		}
	}

	/// <summary>
	/// Sets _inGame first because every helper getter below depends on it. Reading Saw creates the
	/// saw at once. The player lookup and animation-complete hookup happen only on the first
	/// activation.
	/// </summary>
	public void 
	Activate()
	{
		_inGame = !(GameManager.ReusableObjectsFactory == null);
		_saw = Saw;

		if(_player == null){
			_player = GameObject.Find("Player").transform;
		}

		if(_sprite == null){
			_sprite = GetComponent<PackedSprite>();
			_sprite.SetAnimCompleteDelegate (AnimComplete);
		}
		_walkStateIndex = -1;
		ChangeWalkState();
		_shootStateIndex = -1;
		// Passing false means the first FixedUpdate moves the shoot index from -1 to 0 and places
		// the trigger and target without firing.
		ChangeShootState(false);
		// The saw trigger and target are placed for state 0 directly, without launching the saw.
		_sawStateIndex = 0;
		float[] triggerPosition = _bossX2SawState[_sawStateIndex].TriggerPosition;
		SawTrigger.transform.position = new Vector3 (triggerPosition[0], triggerPosition[1], triggerPosition[2]);
		SawTrigger.transform.rotation = Quaternion.Euler (0, 0, _bossX2SawState [_sawStateIndex].TriggerRotation);
		
		float[] targetPosition = _bossX2SawState[_sawStateIndex].TargetPosition;
		SawTarget.transform.position = new Vector3 (targetPosition [0], targetPosition [1], targetPosition [2]);
		
		// The boss spawns on walk state 0's EndPosition, which is also its first walk target, so
		// it stands still until the walk state changes.
		transform.position = new Vector3 (_bossX2WalkState [0].EndPosition [0], _bossX2WalkState [0].EndPosition [1], _bossX2WalkState [0].EndPosition [2]);
		gameObject.active = true;
		IsActive = true;

		PlayAnim ("walk");
	}

	/// <summary>
	/// Reports the win to the player, then returns each helper that was created and clears its
	/// reference so the next Activate acquires fresh ones.
	/// </summary>
	public void
	Deactivate()
	{
		_player.GetComponent<Player> ().BossVictory ();

		if (_walkTrigger != null) {
			_walkTrigger.Deactivate();
			_walkTrigger = null;
		}
		if (_shootTrigger != null) {
			_shootTrigger.Deactivate();
			_shootTrigger = null;
		}
		if (_shootTarget != null) {
			_shootTarget.Deactivate();
			_shootTarget = null;
		}

		if (_sawTrigger != null) {
			_sawTrigger.Deactivate();
			_sawTrigger = null;
		}
		if (_sawTarget != null) {
			_sawTarget.Deactivate();
			_sawTarget = null;
		}
		if (_saw != null) {
			_saw.Deactivate();
			_saw = null;
		}

		gameObject.active = false;
		// Parks the boss at (0,0,-200) before it goes back to the pool or is destroyed.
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
			return ReusableObjectType.BossX2;
		}
	}

	public bool 
	IsActive {
		get;
		private set;
	}

	/// <summary>
	/// Throws on a memento that isn't a BossX2Memento. Only data is restored here; Activate is not
	/// called.
	/// </summary>
	public void 
	SetMemento (IMemento memento)
	{
		BossX2Memento casted = (BossX2Memento) memento;
		transform.eulerAngles = new Vector3 (casted.RotationX, casted.RotationY, casted.RotationZ);
		name = casted.Name;
		transform.position = new Vector3 (casted.X, casted.Y, casted.Z);
		_bossX2WalkState = casted.BossX2WalkState;
		_bossX2ShootState = casted.BossX2ShootState;
		_bossX2SawState = casted.BossX2SawState;
		_lives = casted.Lives;
	}
	
	/// <summary>
	/// Saves walk state 0's EndPosition and a zero rotation rather than the current pose, matching
	/// where Activate places the boss.
	/// </summary>
	public IMemento 
	CreateMemento ()
	{
		float[] pos = _bossX2WalkState [0].EndPosition;
		Vector3 p = new Vector3 (pos [0], pos [1], pos [2]);
		return new BossX2Memento (name, p, Vector3.zero, this.Type, _lives, _bossX2WalkState, _bossX2ShootState, _bossX2SawState);
	}

	private void 
	PlayAnim(string anim)
	{
		if (_myAnim != anim) {
			_myAnim = anim;
			_sprite.PlayAnim(_myAnim);
		}
	}
	
	/// <summary>
	/// "shooting" and "damage" fall back to "walk", and a finished "die" removes the boss; other
	/// animations need no action.
	/// </summary>
	private void
	AnimComplete(SpriteBase sprite)
	{
		if (_sprite.GetCurAnim().name == "shooting") {
			PlayAnim ("walk");
		} else if (_sprite.GetCurAnim().name == "die") {
			Deactivate();
		} else if (_sprite.GetCurAnim().name == "damage") {
			PlayAnim("walk");
		}
	}

	/// <summary>
	/// Example: with _lives 5, the fifth hit outside invulnerability leaves 0 and plays "die".
	/// </summary>
	private void
	OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player" && _invTime <= 0){
			_invTime = 1;
			_lives--;
			collider.enabled = false;
			if (_lives > 0){

				if (GameManager.FX_X2_Damage != null){
					GameManager.FX_X2_Damage.PlayFX();
				}

				PlayAnim("damage");
			}else{

				if (GameManager.FX_X2_LethalDamage != null){
					GameManager.FX_X2_LethalDamage.PlayFX();
				}

				PlayAnim("die");
			}
		}
	}

}
