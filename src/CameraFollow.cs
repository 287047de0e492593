/*
 * Sits on the main camera and registers itself as GameManager.CameraFollow. The Player calls ManualUpdate
 * after each physics step: the camera eases towards the object named "Player" and keeps its own z. After
 * DoFreezeTranslate (a teleport) the next update jumps straight there. Reset forgets the cached player.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
	// Share of the distance to the player closed per second.
	private const float Smoothing = 8f;

	private Transform _player;
	private float _z;
	private bool _freezeTranslate;

	void Awake()
	{
		GameManager.CameraFollow = this;
		_z = transform.position.z;
	}

	public void ManualUpdate()
	{
		if (_player == null)
		{
			GameObject player = GameObject.Find("Player");
			if (player == null)
				return;
			_player = player.transform;
		}

		Vector3 target = new Vector3(_player.position.x, _player.position.y, _z);

		if (_freezeTranslate)
		{
			_freezeTranslate = false;
			transform.position = target;
		}
		else
		{
			Vector3 eased = transform.position + (target - transform.position) * Mathf.Min(1f, Smoothing * Time.deltaTime);
			transform.position = new Vector3(eased.x, eased.y, _z);
		}
	}

	public void Reset()
	{
		_player = null;
		_freezeTranslate = false;
	}

	public void DoFreezeTranslate()
	{
		_freezeTranslate = true;
	}
}
