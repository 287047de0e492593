/*
 * Picks a random clip from _fxs and plays it on the AudioSource on the same object, which is
 * fetched lazily, stopping any clip already playing.
 */
using UnityEngine;

public class DefaultFX : MonoBehaviour
{
	public AudioClip[] _fxs;

	AudioSource _audioSource;
	private int _lastPlayed = 0;

	private void Start()
	{
		
	}

	public void PlayFX(float volume)
	{
		if (_audioSource == null)
			_audioSource = GetComponent<AudioSource>();

		_audioSource.volume = volume;

		PlayFX();
	}

	public bool IsPlaying
	{
		get
		{
			if (_audioSource == null)
				_audioSource = GetComponent<AudioSource>();

			return _audioSource.isPlaying;
		}
	}

	public void PlayFX()
	{
		int fx = Random.Range(0, _fxs.Length);

		// A roll equal to the last clip moves one step on with wrap-around, e.g. with 3 clips and
		// last 2, a roll of 2 gives 0.
		if (_fxs.Length != 1 && fx == _lastPlayed)
			fx = (fx + 1) % _fxs.Length;

		if (_audioSource == null)
			_audioSource = GetComponent<AudioSource>();

		if (_audioSource.isPlaying)
			_audioSource.Stop();

		_audioSource.clip = _fxs[fx];
		_audioSource.Play();
		
		_lastPlayed = fx;
	}

	public void StopFX()
	{
		if (_audioSource != null)
			_audioSource.Stop();
	}
}
