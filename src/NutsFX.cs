/*
 * Plays the clips in _fxs in sequence. A call within 3 seconds of the previous one moves to the
 * next clip and wraps at the end, a longer gap restarts from the first clip, and any clip still
 * playing is cut off.
 */
using UnityEngine;

public class NutsFX : MonoBehaviour
{	
	public AudioClip[] _fxs;
	AudioSource _audioSource;
	
	float _lastPlayedTime;
	float _timeToRestart = 3;
	int _toPlay;
	
	void Start ()
	{
	}

	public void PlayFX()
	{
		if(Time.time - _lastPlayedTime > _timeToRestart)
		{
			_toPlay = 0;
		}
		else
		{
			_toPlay = (_toPlay + 1) % _fxs.Length;
		}
		_lastPlayedTime = Time.time;
		
		if(_audioSource == null)
		{
			_audioSource = GetComponent<AudioSource>();
		}
		if(_audioSource.isPlaying)
		{
			_audioSource.Stop();
		}
		
		_audioSource.clip = _fxs[_toPlay];
		_audioSource.Play();
	}

	public void StopFX()
	{
		_audioSource.Stop();
	}
}
