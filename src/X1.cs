/*
 * Moves a robot along a surface whose gravity can point any way, using its own Gravity vector in
 * place of world gravity. Each fixed step pushes it toward the surface, holds its speed along the
 * walking axis at 6 or more, and reverses it when that speed stalls against an obstacle.
 * DirectionType picks the axis (x for Left/Right, y for Up/Down), and the sign of Direction.x
 * picks the way along it. It randomly shows a talk bubble near the player and kills the player on
 * contact. After a shield hit it gets one impulse, loses its collider and falls until it leaves
 * the level bounds. SetMemento must come before Activate, which derives DirectionType and
 * orientation from Direction and Gravity.
 */
using UnityEngine;
using System;
using FrozenFramework;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;

public class X1 : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
	private PackedSprite _sprite;
	
	/// <summary>
	/// Only the sign of x is read for walking; it is negated on each reversal.
	/// </summary>
	public Vector3 _direction = new Vector3(1, -1, 0);
	
	/// <summary>
	/// Set by Activate so that on the first step, when the body still has no velocity, the robot is
	/// not read as stalled and reversed.
	/// </summary>
	private bool _dontChangeDirectionNextUpdate = false;
		
	// talk
	private PackedSprite _talkSprite;
	
	// Killed by Shield?
	private bool _killedByShield = false;
	
	/// <summary>
	/// Player position at the shield hit; reset to zero once the impulse is applied, so the impulse
	/// fires only once.
	/// </summary>
	private Vector3 _dirPosition;
	
	/// <summary>
	/// Unit direction of this robot's gravity; DownForce scales it by the magnitude of world
	/// gravity.
	/// </summary>
	public Vector3 _gravity = new Vector3(0, -1, 0);
	
	private Transform _dir;
	
	//==========================================================================================================
	//
	// Atributes
	//
	//==========================================================================================================
	
	private Transform DIR
	{
		// Found by name on first use and cached.
		get
		{
			if(_dir == null)
			{
				_dir = GameObject.Find("Player").transform;
			}
			
			return _dir;
		}
	}
	
	private Vector3 Direction
	{
		get
		{
			return _direction;
		}
		set
		{
			_direction = value;
		}
	}
	
	private Vector3 Gravity
	{
		get
		{
			return _gravity;
		}
		set
		{
			_gravity = value;
		}
	}

	private DirectionType DirectionType { get; set; }
	
	//==========================================================================================================
	// 
	// X1 Normal Movement
	//
	//==========================================================================================================
	
	private void Start()
	{
		if (Application.loadedLevelName != "gameplay") Activate();
	}
	
	Vector3? _downForce;
	
	private Vector3 DownForce
	{
		get
		{
			// Cached after first use, and SetMemento clears it when Gravity changes; with world
			// gravity 9.81 and Gravity (0,-1,0) it is (0,-9.81,0).
			if (!_downForce.HasValue)
			{
                _downForce = Physics.gravity.magnitude * Gravity;
			}
			
			return _downForce.Value;
		}
	}
	
	
	private void FixedUpdate()
	{
		if (IsActive)
		{
			// update frame só se tiver unlocked
			if(GameManager.HaveInstance && GameManager.IsLocked) return;
			
			Vector3 vel = rigidbody.velocity;
			
			// Full DownForce only at a 0.002 fixed step; any other step gets half.
			if(Time.fixedDeltaTime == .002f)
			{
				rigidbody.AddForce(DownForce);
			}
			else
			{
				rigidbody.AddForce(DownForce * .5f);
			}
			
			int realVelIndex;
			// Index into the velocity: 0 reads x for Left/Right, 1 reads y for Up/Down.
			if(DirectionType == DirectionType.Left || DirectionType == DirectionType.Right) { realVelIndex = 0; }
			else { realVelIndex = 1; }
			
			
			// Killed by Shield?
			if(_killedByShield)
			{
				// Impulse of 25 away from the shield, tilted against this robot's gravity by
				// subtracting three times Gravity; the collider is then disabled so the robot
				// falls free.
				if(_dirPosition != Vector3.zero)
				{
					rigidbody.AddForce((transform.position - _dirPosition - Gravity*3).normalized * 25, ForceMode.Impulse);
					_dirPosition = Vector3.zero;
					collider.enabled = false;
				}
			}
			else
			{
				
				// talkabout
				if(!Constants.IsLowPerformance &&DIR != null && UnityEngine.Random.value < .002f && _talkSprite.IsHidden() && !GameManager.IsLevelClear)
				{
					float currDistance = Vector3.Distance(transform.position, DIR.position);
					if(currDistance < 10f)
					{
						// Volume falls from 1 at the player to 0.5 at the 10-unit limit; at 4
						// units it is 0.8.
						float vol = 1-(currDistance/20);
						if(GameManager.FX_X1 != null && !GameManager.IsLevelClear)
						{
							GameManager.FX_X1.PlayFX(vol);
							_talkSprite.PlayAnim("show");
							_talkSprite.Hide(false);
						}
					}
				}
				
				
				
				if(!_dontChangeDirectionNextUpdate)
				{	
					// Velocity y influencia:
					// se direção y mudou (de positivo para negativo, e vice-versa) -> Inverte o direction.x também
					if(Mathf.Abs(vel[realVelIndex]) < .01f)
					{
						switch(DirectionType)
						{
							case DirectionType.Right: DirectionType = DirectionType.Left; break;
							case DirectionType.Left: DirectionType = DirectionType.Right; break;
							case DirectionType.Up: DirectionType = DirectionType.Down; break;
							case DirectionType.Down: DirectionType = DirectionType.Up; break;
						}

						Direction = new Vector3(-Direction.x, Direction.y, Direction.z);
						FixDirection();
					}
				}
				else { _dontChangeDirectionNextUpdate = false; }
				
				// Speed along the axis never drops below 6 in the chosen sign; above 6 it decays
				// by 0.005 per 0.002 s, so with a 0.02 step a speed of 7 becomes 6.95.
				float realVel = vel[realVelIndex];
				if(Direction.x > 0f)
				{
					if(realVel > 6f) { realVel -= (0.005f * Time.fixedDeltaTime) / .002f; }
					else if(realVel < 6f) { realVel = 6f; }
				}
				else
				{
					if(realVel < -6f) { realVel += (0.005f * Time.fixedDeltaTime) / .002f; }
					else if(realVel > -6f) { realVel = -6f; }
				}
				
				// Only the walking axis is overwritten; the other axis keeps its physics velocity
				// and z is zeroed.
				if(DirectionType == DirectionType.Left || DirectionType == DirectionType.Right) { rigidbody.velocity = new Vector3(realVel, vel.y, 0); }
				else { rigidbody.velocity = new Vector3(vel.x, realVel, 0); }
			}
			
			// Die
			if(transform.position.y > GameManager.LevelTop ||
			   transform.position.y < GameManager.LevelBottom)
			{
				Die();
			}
		}
	}
	
	public void Die()
	{
		Deactivate();
	}
	
	//==========================================================================================================
	//
	// Reusables implementation
	//
	//==========================================================================================================
	
	//------------------------------------------------------------------------------
	public void Activate()
	{
		_killedByShield = false;
		_dontChangeDirectionNextUpdate = true;
		
		if(_talkSprite == null)
		{
			_talkSprite = transform.FindChild("Talk").GetComponent<PackedSprite>();
			_talkSprite.SetAnimCompleteDelegate(TalkAnimComplete);
		}
		
		if(_sprite == null)
		{
			_sprite = GetComponent<PackedSprite>();
		}
		
		gameObject.active = true;
		collider.enabled = true;
		
		// IReusables
		IsActive = true;
		
		// Any non-zero Gravity.y gives Right, putting the walking axis on x; with Gravity.y zero,
		// the signs of Gravity.x and Direction.x choose Up or Down.
		if(Gravity.y > 0 && Direction.x > 0)
		{
			DirectionType = DirectionType.Right;
		}
		else if(Gravity.y > 0 && Direction.x < 0)
		{
			DirectionType = DirectionType.Right;
		}
		else if(Gravity.y < 0 && Direction.x > 0)
		{
			DirectionType = DirectionType.Right;
		}
		else if(Gravity.y < 0 && Direction.x < 0)
		{
			DirectionType = DirectionType.Right;
		}
		else if(Gravity.x > 0 && Direction.x > 0)
		{
			DirectionType = DirectionType.Down;
		}
		else if(Gravity.x > 0 && Direction.x < 0)
		{
			DirectionType = DirectionType.Up;
		}
		else if(Gravity.x < 0 && Direction.x > 0)
		{
			DirectionType = DirectionType.Up;
		}
		else if(Gravity.x < 0 && Direction.x < 0)
		{
			DirectionType = DirectionType.Down;
		}
		
		FixDirection();
		
		_sprite.PlayAnim("active");
		_talkSprite.Hide(true);
	}
	
	//------------------------------------------------------------------------------
	private void TalkAnimComplete(SpriteBase sprite)
	{
		// The opening "show" chains into a random "show0" to "show2", and when one of those ends
		// the bubble hides.
		if(_talkSprite.GetCurAnim().name == "show")
		{
			_talkSprite.PlayAnim("show" + UnityEngine.Random.Range(0, 3));
		}
		else if(_talkSprite.GetCurAnim().name.StartsWith("show"))
		{
			// Stop does not work for LOOP, so need this ugly code!
			_talkSprite.Hide(true);
		}
	}
	
	//------------------------------------------------------------------------------
	private void FixDirection()
	{
		// First, fix Sprite
		if(Gravity.y != 0)
		{
			// Vertical gravity: x flips with Direction.x and y flips against Gravity.y, so Gravity
			// (0,-1,0) keeps the sprite upright and (0,1,0) turns it upside down.
			transform.localScale = new Vector3(Mathf.Sign(Direction.x) * (Mathf.Abs(transform.localScale.x)),
			                                   -Mathf.Sign(Gravity.y) * (Mathf.Abs(transform.localScale.y)), 
			                                   transform.localScale.z);
			transform.eulerAngles = Vector3.zero;
		}
		else
		{
			// Horizontal gravity: rotate 90 degrees about z and take the y sign from Gravity.x.
			transform.localScale = new Vector3( Mathf.Sign(Direction.x) * (Mathf.Abs(transform.localScale.x)),
			                                   Mathf.Sign(Gravity.x) * (Mathf.Abs(transform.localScale.y)), 
			                                   transform.localScale.z);
			transform.eulerAngles = new Vector3(0, 0, 90);
		}
		
		// Fix Talk
		Vector3 talkScale = new Vector3((transform.localScale.x > 0) ? 1 : -1, 1, 1);
		if(_talkSprite.transform.localScale != talkScale)
		{
			_talkSprite.transform.localScale = talkScale;
		}
	}
	
	//------------------------------------------------------------------------------
	public void Deactivate()
	{
		// Without a GameManager there is no pool to return to, so the robot stays as it is.
		if(GameManager.HaveInstance)
		{
			rigidbody.velocity = Vector3.zero;
			transform.position = new Vector3(0,0,-200);
	        
			// IReusables
			IsActive = false;		
			GameManager.ReusableObjectsFactory.DownReusableObject(this);
			
			gameObject.active = false;
		}
	}
	
	//------------------------------------------------------------------------------
	public ReusableObjectType Type
	{
		get
		{
			return ReusableObjectType.X1;
		}
	}
	
	//------------------------------------------------------------------------------
	public bool IsActive { get; private set; }
	
	//==========================================================================================================
	//
	// IOriginator
	//
	//==========================================================================================================
	
	//------------------------------------------------------------------------------
	public void SetMemento(IMemento memento)
	{
		X1Memento m = (X1Memento)memento;
        // Clears leftover velocity before placing the robot.
        rigidbody.velocity = Vector3.zero;
        transform.position = new Vector3(m.X, m.Y, m.Z);
		Direction = new Vector3(m.DirectionX, m.DirectionY, m.DirectionZ);
		Gravity = new Vector3(m.GravityX, m.GravityY, m.GravityZ);
		// Forces DownForce to be rebuilt from the new Gravity.
		_downForce = null;
		name = m.Name;
	}

	//------------------------------------------------------------------------------
	public IMemento CreateMemento()
	{
		return new X1Memento(name, transform.position, Direction, Gravity, transform.rotation.eulerAngles, Type);
	}
	
	//==========================================================================================================
	//
	// ShieldAffectedCollider Messages
	//
	//==========================================================================================================
	
	//------------------------------------------------------------------------------
	public void KilledByShield(Vector3 dirPosition)
	{
		// Only the first hit is recorded; FixedUpdate applies the impulse on its next step.
		if(!_killedByShield)
		{
			_killedByShield = true;
			_dirPosition = dirPosition;
		}
	}

	//==========================================================================================================
	//
	// Collider
	//
	//==========================================================================================================
	
	private void OnCollisionEnter(Collision collision)
	{
		// Contact kills the player unless the robot has already been knocked away.
		if (collision.gameObject.tag == "Player" && !_killedByShield)
		{
			collision.gameObject.GetComponent<Player>().Die(Player.ActionState.DieByX1Shock);
		}
	}
}
