/*
 * Pooled pop-up that pauses the game while it shows a series of localized tips. Activate caches
 * the sprite and label and must run before Reset, which stores the tip keys, sets the time scale
 * to 0 and plays the open animation. When open completes, the first tip appears. Each later tap,
 * after a 0.2-second real-time delay, shows the next tip, and a tap after the last one plays
 * close. The end of close calls Deactivate, which restores time and pools or destroys the object.
 */
using UnityEngine;
using FrozenFramework.ReusableObject;
using FrozenFramework.Localization;

public class Tutorial : MonoBehaviour, IReusableObject<ReusableObjectType>
{
	StringsKeys[] _text;
	int _index;
	
	PackedSprite _sprite;
	SpriteText _label;
	float _count;
	float _lastUpdate;
	bool _isOkToBack;
	
	public void Update()
	{
		if(IsActive && GameManager.IsTutorialTip)
		{
			if(_count > 0)
			{
				// Real time is used because the time scale is 0 while a tip is shown.
				_count -= Time.realtimeSinceStartup - _lastUpdate;
				_lastUpdate = Time.realtimeSinceStartup;
			}
			else if(Input.GetMouseButtonDown(0))
			{
				if(GameManager.HUD == null || GameManager.HUD.IsGameTouch())
				{
					// False until open completes and again once close starts, so taps during
					// either animation are ignored.
					if(_isOkToBack)
					{
						// AnimComplete has already shown the first tip and advanced _index to 1.
						if(_index < _text.Length)
						{
							_label.Text = Strings.Get(_text[_index]);
							_index++;
						}
						else
						{
							_label.Text = string.Empty;
							_sprite.PlayAnim("close");
							_isOkToBack = false;
						}
						ResetCount();
					}
				}
			}
		}
	}
	
	void ResetCount()
	{
		_count = 0.2f;
		_lastUpdate = Time.realtimeSinceStartup;
	}
		
	public void Activate()
	{
		gameObject.SetActiveRecursively(true);
		IsActive = true;
		
		if(_sprite == null)
		{
			_sprite = GetComponent<PackedSprite>();
			_sprite.SetAnimCompleteDelegate(AnimComplete);
		}
		
		if(_label == null)
		{
			_label = transform.FindChild("Text").GetComponent<SpriteText>();
		}
	}

	void AnimComplete(SpriteBase sprite)
	{
		if(_sprite.GetCurAnim().name == "open")
		{
			_isOkToBack = true;
			_label.Text = Strings.Get(_text[_index]);
			_index++;
			ResetCount();
		}
		else if(_sprite.GetCurAnim().name == "close")
		{
			_sprite.RevertToStatic();
			Deactivate();
		}
	}
		
	public void Deactivate()
	{
		Time.timeScale = 1;
		transform.position = new Vector3(0, 0, -200);
		IsActive = false;
		GameManager.IsTutorialTip = false;
		if(GameManager.HaveInstance)	
		{
			GameManager.ReusableObjectsFactory.DownReusableObject(this);
			gameObject.SetActiveRecursively(false);
		}
		else
		{
			Destroy(gameObject);
		}
	}

    public ReusableObjectType Type
    { get { return ReusableObjectType.Tutorial; } }
	public bool IsActive { get; private set; }
	
	public void Reset(StringsKeys[] text)
	{
		_index = 0;
		_text = text;		
		_label.Text = string.Empty;
		Time.timeScale = 0;
		GameManager.IsTutorialTip = true;
		
		_sprite.PlayAnim("open");
		_isOkToBack = false;
		transform.position = Vector3.zero;
		ResetCount();
						
		Player player = GameObject.Find("Player").GetComponent<Player>();
		// A horizontal facing offsets the pop-up by a quarter screen width times Direction.x; for
		// example, x = -1 with a width of 960 puts it at -240.
		if(player.DirectionType == DirectionType.Left || player.DirectionType == DirectionType.Right)
		{
			transform.position = new Vector3(player.Direction.x * GameManager.ScreenWidth / 4f, 0, 0);
		}
		else
		{
			transform.position = new Vector3(0, player.Direction.x * GameManager.ScreenHeight / 4f, 0);
		}
	}
}
