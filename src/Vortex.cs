/*
 * Goal portal holding one of three hedgehog child sprites, chosen per level, whose animation
 * follows the game's happy and sad sound effects. Activate picks the hedgehog, hides the other
 * two, and starts the portal static or on "idle" depending on whether the level has a jail. Update
 * sometimes fires a reaction effect based on the player's distance, then maps whichever effect is
 * playing, or the win flag, to a hedgehog animation. The win flag is set when "unlock" completes
 * or by NoJailVictory, and it is cleared in Deactivate.
 */
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using UnityEngine;

public class Vortex : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
	private PackedSprite _sprite;
	private PackedSprite[] _hedgehog;
	private string _hedgehogAnim;
	private bool _hedgehogWin;
	public int _id;
	private Transform _dir;
	
	/// <summary>
	/// Finds the object named "Player" once and caches its transform.
	/// </summary>
	private Transform DIR
	{
		get
		{
			if (_dir == null)
			{
				_dir = GameObject.Find("Player").transform;
			}
			return _dir;
		}
	}
	
	#region IReusableObject implementation
	void Start()
	{
		if(Application.loadedLevelName != "gameplay")
		{
			Activate();
		}
	}
	
	void Update()
	{
		if (Time.timeScale == 0)
		{
			return;
		}
		if (IsActive && !GameManager.IsLevelClear && !Constants.IsLowPerformance)
		{
			// This fires on about one frame in 1250, and only when none of the happy, sad or
			// level-cleared effects is already playing.
			if (DIR != null && Random.value < 0.0008f && GameManager.FX_Hedgehog_Happy != null 
				&& !GameManager.FX_Hedgehog_Happy.IsPlaying && !GameManager.FX_Hedgehog_Sad.IsPlaying && !GameManager.FX_LevelCleared.IsPlaying)
			{
				float dist = Vector3.Distance(transform.position, DIR.position);
				// Within 20 units the player is close enough for the happy effect. Farther away,
				// the sad effect plays only in levels with a jail.
				if (dist < 20f)
				{
					if (GameManager.FX_Hedgehog_Happy != null)
					{
						GameManager.FX_Hedgehog_Happy.PlayFX();
					}
				}
				else if (GameManager.LevelManager.HaveJail && GameManager.FX_Hedgehog_Sad != null)
				{
					GameManager.FX_Hedgehog_Sad.PlayFX();
				}
			}
		}
		if (_hedgehogWin || (GameManager.FX_Hedgehog_Happy != null && GameManager.FX_Hedgehog_Happy.IsPlaying))
		{
			PlayHedgehogAnim("happy");
		}
		else if (GameManager.FX_Hedgehog_Sad != null && GameManager.FX_Hedgehog_Sad.IsPlaying)
		{
			PlayHedgehogAnim("sad");
		}
		else if (_hedgehogAnim == "happy" || _hedgehogAnim == "sad")
		{
			if (Random.value < 0.5f)
			{
				PlayHedgehogAnim("idle0");
			}
			else
			{
				PlayHedgehogAnim("idle1");
			}
		}
		else if (_hedgehogAnim == "idle0")
		{
			// Each frame has a 0.0005 chance of switching idle poses, so a swap comes about every
			// 2000 frames.
			if (Random.value < 0.0005f)
			{
				PlayHedgehogAnim("idle1");
			}
		}
		else if (_hedgehogAnim == "idle1")
		{
			if (Random.value < 0.0005f)
			{
				PlayHedgehogAnim("idle0");
			}
		}
	}
	
	public void PlayHedgehogAnim(string anim)
	{
		// Ignoring a request for the animation already playing stops Update from restarting it
		// every frame.
		if (_hedgehogAnim != anim)
		{
			_hedgehogAnim = anim;
			_hedgehog[_id].PlayAnim(anim);
		}
	}
	
	public void Unlock()
	{
		_sprite.PlayAnim("unlock");
	}
	
	public void Activate()
	{
		// With a GameManager instance, the hedgehog follows the level: for example, level 7 gives
		// 7 % 3 = 1 and shows Hedgehog2. Otherwise it is a random index from 0 to 2.
		_id = GameManager.HaveInstance ? GameManager.LevelManager.SelectedLevel % 3 : Random.Range(0, 3);
		if (_sprite == null)
		{
			_sprite = GetComponent<PackedSprite>();
			_sprite.SetAnimCompleteDelegate(AnimComplete);
			_hedgehog = new PackedSprite[3];
			for(int i = 0; i < 3; ++i)
			{
				_hedgehog[i] = transform.FindChild("Hedgehog" + (i + 1)).GetComponent<PackedSprite>();
			}
		}
		// Clearing the name makes the PlayHedgehogAnim("idle0") call below always play.
		_hedgehogAnim = string.Empty;
		for(int i = 0; i < 3; ++i)
		{
			if (i == _id)
			{
				_hedgehog[i].Hide(false);
			}
			else
			{
				_hedgehog[i].Hide(true);
			}
		}
		IsActive = true;
		gameObject.active = true;
		if (!GameManager.LevelManager.HaveJail)
		{
			_sprite.RevertToStatic();
		}
		else
		{
			_sprite.PlayAnim("idle");
		}
		PlayHedgehogAnim("idle0");
	}
	
	public void NoJailVictory()
	{
		_hedgehogWin = true;
	}
	
	private void AnimComplete(SpriteBase sprite)
	{
		if (_sprite.GetCurAnim().name == "unlock")
		{
			_hedgehogWin = true;
		}
	}

	public void Deactivate()
	{
		_hedgehogWin = false;
		_sprite.StopAnim();
		_hedgehog[_id].RevertToStatic();
		transform.position = new Vector3(0, 0, -200);
		IsActive = false;
		GameManager.ReusableObjectsFactory.DownReusableObject(this);
		gameObject.active = false;
	}
	
	public ReusableObjectType Type 
	{ 
		get
		{
			return ReusableObjectType.Vortex;
		} 
	}
	public bool IsActive { get; private set; }
	#endregion

	#region IOriginator implementation

	public void SetMemento( IMemento memento )
	{
		var myMemento = (BasicMemento)memento;
		transform.position = new Vector3(myMemento.X, myMemento.Y, myMemento.Z);
		name = myMemento.Name;
	}
	
	public IMemento CreateMemento()
	{
		return new BasicMemento(name, transform.position, transform.rotation.eulerAngles, ReusableObjectType.Vortex);
	}

	#endregion

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			other.gameObject.GetComponent<Player>().ReachHedgehog();
		}
	}
}
