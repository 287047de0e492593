/*
 * Drives a crusher that shuttles between a charge point and a strike point, with a separate bot
 * sprite instantiated once and reused. FixedUpdate runs a three-state machine: Striking moves
 * toward the strike point, Charging moves back, and KilledByShield lets the piston fly off under
 * gravity until it returns to the pool. Activate must follow SetMemento, because it places the
 * piston at the charge point and derives the travel direction from both points. A player touched
 * while striking is told to Smash and remembered. A "smash" animation that finishes, or that is
 * still playing as the piston rises past the bot, then kills that player.
 */
using UnityEngine;
using System;
using FrozenFramework;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;

public class Piston : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
	//==========================================================================================================
	//
	// Atributes
	//
	//==========================================================================================================
	
	public GameObject _pistonBotPrefab;
	
	/// <summary>
	/// Top of travel; Activate starts the piston here and parks the bot one bot-height below it.
	/// </summary>
	public Vector3 _chargePosition;

	public Vector3 _strikePosition;
	
	/// <summary>
	/// Units per second, multiplied by Time.deltaTime on each fixed step.
	/// </summary>
	public float _chargeSpeed;
	
	public float _strikeSpeed;

	/// <summary>
	/// Unit vector from _chargePosition to _strikePosition, set in Activate; striking adds it and
	/// charging subtracts it.
	/// </summary>
	private Vector3 _direction;
	
	private PackedSprite _sprite;
	
	/// <summary>
	/// Bot sprite instantiated from _pistonBotPrefab on the first Activate and kept for later
	/// activations.
	/// </summary>
	private PackedSprite _bot;

	/// <summary>
	/// Last animation sent to the bot, so BotPlayAnim skips a restart when asked for the same one
	/// every step.
	/// </summary>
	private string _botAnim;
	
	private DefaultFX _defaultFX;
	
	//==========================================================================================================
	//
	// Piston State
	//
	//==========================================================================================================
	
	//------------------------------------------------------------------------------
	private enum PistonState { Charging, Striking, KilledByShield }
	/// <summary>
	/// Activate resets this to Striking; KilledByShield stays until the next Activate.
	/// </summary>
	private PistonState State { get; set; }
	
	/// <summary>
	/// True while the piston sprite is hidden; it flips when the piston crosses the level half a
	/// bot height below the bot's position.
	/// </summary>
	private bool _isHide;

	/// <summary>
	/// Makes the first fixed step after Activate hide the piston sprite, even while the game is
	/// locked.
	/// </summary>
	private bool _firstUpdateAfterActivate;

	//==========================================================================================================
	// 
	// Player's Stop On This
	//
	//==========================================================================================================
	
	private void Start()
	{
		// Outside the gameplay scene nothing else activates the piston, so it activates itself.
		if (Application.loadedLevelName != "gameplay") Activate();
	}
	
	private void FixedUpdate()
	{
		if (IsActive)
		{
			if (_firstUpdateAfterActivate)
			{
				_firstUpdateAfterActivate = false;
				_sprite.Hide(true);
				_isHide = true;
			}

			// update frame só se tiver unlocked
			if(GameManager.HaveInstance && GameManager.IsLocked) return;
			
			switch (State)
			{
				case PistonState.Charging:
				
					// Time.deltaTime inside FixedUpdate is the fixed step, so a speed of 10 with a
					// 0.02 step moves 0.2 units.
					float chargeSpeedThisUpdate = Time.deltaTime * _chargeSpeed;

					// Snapping when the remaining distance fits in one step keeps the piston from
					// overshooting: 0.15 left with a 0.2 step snaps to the charge point and turns
					// to Striking.
					if (Vector3.Distance(_chargePosition, transform.position) > chargeSpeedThisUpdate)
					{
						rigidbody.position = rigidbody.position - _direction * chargeSpeedThisUpdate;
					}
					else
					{
						rigidbody.position = _chargePosition;
						State = PistonState.Striking;
						_sprite.PlayAnim("idle");
					}
					
					// show bot
					if (!_isHide)
					{
						// Once the piston rises above that level, the piston sprite hides and the
						// bot plays "with"; a "smash" still playing at that moment kills the
						// player.
						if(transform.position.y > _bot.transform.position.y - _bot.height/2)
						{
							if(_sprite.GetCurAnim() != null && _sprite.GetCurAnim().name == "smash")
							{
								_player.Die();
							}
							
							_sprite.Hide(true);
							_isHide = true;
							BotPlayAnim("with");
						}
					}
					break;
				
				case PistonState.Striking:
				
					float strikeSpeedThisUpdate = Time.deltaTime * _strikeSpeed;

					if (Vector3.Distance(_strikePosition, transform.position) > strikeSpeedThisUpdate)
					{
						rigidbody.position = rigidbody.position + _direction * strikeSpeedThisUpdate;
					}
					else
					{
						rigidbody.position = _strikePosition;
						State = PistonState.Charging;
                        // The strike effect is skipped once the level is cleared.
                        if (!GameManager.IsLevelClear)
                        {
                            _defaultFX.PlayFX();
                        }
					}
					
					// hide bot
					if(_isHide)
					{
						// Coming down past the same level shows the piston sprite again and
						// switches the bot to "without".
						if(transform.position.y < _bot.transform.position.y - _bot.height/2)
						{
							_sprite.Hide(false);
							_isHide = false;
							BotPlayAnim("without");
						}
					}
					break;
				
				case PistonState.KilledByShield:
				
					// Free flight: gravity accumulates into _speed, and once sqrMagnitude passes
					// 2000 (a speed above about 44.7) the piston goes back to the pool.
					_speed += Physics.gravity * Time.deltaTime;
					transform.position += _speed * Time.deltaTime;
					if(_speed.sqrMagnitude > 2000f)
					{
						Deactivate();
					}
					break;
			}
		}
	}

	//==========================================================================================================
	//
	// Activation
	//
	//==========================================================================================================
	
	public void Activate()
	{
		if(_defaultFX == null)
		{
			_defaultFX = GetComponent<DefaultFX>();
		}
		if(_sprite == null)
		{
			_sprite = GetComponent<PackedSprite>();
			_sprite.SetAnimCompleteDelegate(AnimComplete);

			// Runs only on the first Activate, inside the _sprite null check, so each piston owns
			// a single bot.
			_bot = ((GameObject)Instantiate(_pistonBotPrefab)).GetComponent<PackedSprite>();
			// Registers the bot with the gameplay sprite manager once, when it is not yet managed
			// and the manager exists.
			if(!_bot.Managed && GameManager.GamePlaySpriteManager != null)
			{
				_bot.Managed = true;
				GameManager.GamePlaySpriteManager.AddSprite(_bot);
			}
			
			_insideCollider = transform.FindChild("InsideCollider").collider;
		}
		_bot.gameObject.active = true;
		
		gameObject.active = true;
		// Re-enabled here because a shield kill disables it.
		_insideCollider.enabled = true;
		transform.position = _chargePosition;		
		// Example: charge (0,5,0) and strike (0,0,0) give (0,-1,0), so striking moves down.
		_direction = (_strikePosition - _chargePosition).normalized;
		// Starting in Striking makes the first motion a strike from the charge point.
		State = PistonState.Striking;
		
		// bot
		_bot.transform.position = _chargePosition - new Vector3(0, _bot.height,0);
		_sprite.PlayAnim("idle");
		BotPlayAnim("with");
		_firstUpdateAfterActivate = true;

		// IReusables
		IsActive = true;
	}

	//==========================================================================================================
	//
	// Animation Delegate
	//
	//==========================================================================================================
	
	private void AnimComplete(SpriteBase sprite)
	{
		// Fires whenever a piston sprite animation completes; only "smash" kills, and _player is
		// the one stored by OnTriggerEnter.
		if(_sprite.GetCurAnim().name == "smash")
		{
			_player.Die();
		}
	}
	
	//==========================================================================================================
	//
	// Deactivation
	//
	//==========================================================================================================
	
	public void Deactivate()
	{
		// The bot is deactivated along with the piston but kept for the next Activate.
		_bot.gameObject.active = false;
		gameObject.active = false;
		// Parks the object at z -200 before it returns to the factory pool.
		transform.position = new Vector3(0,0,-200);

		// IReusables
		IsActive = false;		
		GameManager.ReusableObjectsFactory.DownReusableObject(this);
	}
	
	//==========================================================================================================
	//
	// IReusableObject implementation
	//
	//==========================================================================================================
	
	//------------------------------------------------------------------------------
	public ReusableObjectType Type
	{
		get
		{
			return ReusableObjectType.Piston;
		}
	}
	
	//------------------------------------------------------------------------------
	public bool IsActive { get; private set; }
	
	//==========================================================================================================
	//
	// IOriginator
	//
	//==========================================================================================================
	
	public void SetMemento(IMemento memento)
	{
		// Only stores data; Activate must run afterwards to place the piston and recompute
		// _direction from these points.
		PistonMemento m = (PistonMemento)memento;
		_chargePosition = new Vector3(m.X, m.Y, m.Z);
		_strikePosition = new Vector3(m.StrikeX, m.StrikeY, m.StrikeZ);
		_chargeSpeed = m.ChargeSpeed;
		_strikeSpeed = m.StrikeSpeed;
		transform.eulerAngles = new Vector3(m.RotationX, m.RotationY, m.RotationZ);
		name = m.Name;
	}

	//------------------------------------------------------------------------------
	public IMemento CreateMemento()
	{
		return new PistonMemento(name, _chargePosition, _strikePosition, _chargeSpeed, _strikeSpeed, transform.rotation.eulerAngles, Type);
	}
	
	//==========================================================================================================
	//
	// Player stops on this
	//
	//==========================================================================================================
	
	private void OnTriggerEnter(Collider other)
	{
		// Only the strike stroke catches the player; the player is stored for AnimComplete and for
		// the rising check in FixedUpdate.
		if(State == PistonState.Striking && other.tag == "Player")
		{
			_player = other.GetComponent<Player>();
			_player.Smash();
		}
	}

	private void BotPlayAnim(string botAnim)
	{		
		if(_botAnim != botAnim)
		{
			_botAnim = botAnim;
			_bot.PlayAnim(_botAnim);
		}
	}
		
	//==========================================================================================================
	//
	// ShieldAffectedCollider Messages
	//
	//==========================================================================================================
	
	private Vector3 _speed;
	/// <summary>
	/// Set on trigger entry; both smash checks kill this player.
	/// </summary>
	private Player _player; 
	/// <summary>
	/// Child InsideCollider, disabled on a shield kill and enabled again by Activate.
	/// </summary>
	private Collider _insideCollider;
	
	public void KilledByShield(Vector3 dirPosition)
	{
		// Ignores repeat shield hits, so the launch speed is set only once.
		if(State != PistonState.KilledByShield)
		{
			BotPlayAnim("without");
			
			_insideCollider.enabled = false;
			State = PistonState.KilledByShield;
			// Launches away from the shield at 20 units per second: with the piston at (0,2,0) and
			// the player at (0,0,0) this gives (0,20,0).
			_speed = (transform.position - dirPosition).normalized * 20;
		}
	}
}
