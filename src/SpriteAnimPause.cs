/*
 * Pauses this object's PackedSprite animation while the time scale is 0 and resumes it once time
 * runs again. Two named sprites in specific levels are exempt and keep animating during the pause.
 */
using UnityEngine;

public class SpriteAnimPause : MonoBehaviour
{	
	PackedSprite _sprite;
	bool _isPaused;
	
	void Start ()
	{
		_sprite = GetComponent<PackedSprite>();
	}
	
	void Update()
	{
		if(Time.timeScale == 0)
		{
			if(GameManager.LevelManager.WorldId == 1 && name == "LightSign" && GameManager.LevelManager.TrueSelectedLevel == 2)
				return;
			if(name == "Hold" && GameManager.LevelManager.TrueSelectedLevel == 9)
				return;
			if(!_isPaused && _sprite.IsAnimating())
			{
				_sprite.PauseAnim();
				_isPaused = true;
			}
		}
		else
		{
			if(_isPaused)
			{
				_sprite.UnpauseAnim();
				_isPaused = false;
			}
		}
	}
}
