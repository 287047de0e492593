/*
 * Plays an area's hazard sound and sets its volume each frame from the smallest distance reported
 * through UpdateVolume since the last Update, then resets that minimum. A frame with no report
 * leaves the volume as it was, and a cleared level stops the sound.
 */
using UnityEngine;

public class FX_ShockArea : MonoBehaviour
{	
	AudioSource _audioSource;
	float _minDistance = float.MaxValue;
	
	void Start ()
	{
		if(_audioSource == null)
		{
			_audioSource = GetComponent<AudioSource>();
		}
	}

	public void PlayFX()
	{
		if(_audioSource == null)
		{
			_audioSource = GetComponent<AudioSource>();
		}
		if(_audioSource.isPlaying)
			return;
		
		_audioSource.Play();
	}

	void Update ()
	{
		if(GameManager.IsLevelClear)
		{
			StopFX();
			return;
		}
		if(_minDistance == float.MaxValue)
			return;
			
		if(_minDistance <= 3)
		{
			if(_audioSource.volume != 1)
			{
				_audioSource.volume = 1;
			}
		}		
		else
		{		
			// Volume falls linearly from 1 at distance 3 to 0 at distance 31 and is rounded to two
			// decimals; for example, distance 17 gives 1 - 14/28 = 0.5.
			float volume = Mathf.Round((1 - ((_minDistance - 3)/(40-12)))*100)/100;
			if(volume < 0)
				volume = 0;
			if(_audioSource.volume != volume)
			{
				_audioSource.volume = volume;
			}
		}
		_minDistance = float.MaxValue;
	}
	
	public void StopFX()
	{
		if(_audioSource != null)
		{
			if(_audioSource.isPlaying)
				_audioSource.Stop();
		}
	}

	public void UpdateVolume(float distance)
	{
		if(distance < _minDistance)
			_minDistance = distance;
		
	}
}
