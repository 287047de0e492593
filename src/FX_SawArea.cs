/*
 * Sets one clip's volume from the nearest distance reported since the last Update. Callers report
 * distances through UpdateVolume, and Update turns the smallest into a volume and clears it. Once
 * the level is clear, the sound is stopped.
 */
using UnityEngine;

public class FX_SawArea : MonoBehaviour
{
	public AudioClip _audioClip;
	AudioSource _audioSource;
	private float _minDistance = float.MaxValue;

	AudioSource AudioSource
	{
		get
		{
			if (_audioSource == null)
			{
				_audioSource = GetComponent<AudioSource>();
				_audioSource.clip = _audioClip;
			}

			return _audioSource;
		}
	}

	private void Start()
	{
	}

	public void PlayFX()
	{
		if (AudioSource.isPlaying)
			return;

		AudioSource.Play();
	}

	private void Update()
	{
		if (GameManager.IsLevelClear)
		{
			StopFX();
			return;
		}

		if (_minDistance == float.MaxValue)
			return;

		if (_minDistance <= 3)
		{
			if (AudioSource.volume != 1)
				AudioSource.volume = 1;
		}
		else
		{
			// Volume falls linearly from 1 at distance 3 to 0 at 31, rounded to hundredths; e.g.
			// 10 gives 1 - 7/28 = 0.75.
			float result = Mathf.Round((1.0f - (_minDistance - 3) / 28.0f) * 100) / 100.0f;

			if (result < 0)
				result = 0;

			if (AudioSource.volume != result)
				AudioSource.volume = result;
		}

		_minDistance = float.MaxValue;
	}

	public void StopFX()
	{
		if (_audioSource != null && AudioSource.isPlaying)
			AudioSource.Stop();
	}

	public void UpdateVolume(float distance)
	{
		if (distance < _minDistance)
			_minDistance = distance;
	}
}
