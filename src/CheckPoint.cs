/*
 * The checkpoint of the current level attempt. SaveCheckPoint keeps what the Player hands it, the score's
 * time and shows GameManager.CheckPointFlag there; RestoreCheckPoint hands it all back to the Player, restores
 * the time and plays FX_Checkpoint2; Reset forgets it and hides the flag.
 */
using UnityEngine;

public class CheckPoint
{
	private Vector3 _rigidBodyVelocity;
	private Vector3 _position;
	private Vector3 _direction;
	private Vector3 _gravity;
	private DirectionType _directionType;
	private Player.ActionState _actionState;
	private GameObject _lastPlatform;
	private GameObject _lastActivePlatform;
	private PlatformType _platformType;
	private float _timeSpent;

	public bool HaveCheckPoint { get; private set; }

	public void SaveCheckPoint(Vector3 rigidBodyVelocity,
		Vector3 position,
		Vector3 direction,
		Vector3 gravity,
		DirectionType directionType,
		Player.ActionState actionState,
		GameObject lastPlatform,
		GameObject lastActivePlatform,
		PlatformType platformType)
	{
		_rigidBodyVelocity = rigidBodyVelocity;
		_position = position;
		_direction = direction;
		_gravity = gravity;
		_directionType = directionType;
		_actionState = actionState;
		_lastPlatform = lastPlatform;
		_lastActivePlatform = lastActivePlatform;
		_platformType = platformType;
		_timeSpent = GameManager.Score.TimeSpent;
		HaveCheckPoint = true;

		GameManager.CheckPointFlag.transform.position = position;
		GameManager.CheckPointFlag.Hide(false);
	}

	public void RestoreCheckPoint(Player player)
	{
		player.RestoreCheckpoint(_rigidBodyVelocity,
			_position,
			_direction,
			_gravity,
			_directionType,
			_actionState,
			_lastPlatform,
			_lastActivePlatform,
			_platformType);
		GameManager.Score.RestoreTime(_timeSpent);
		GameManager.FX_Checkpoint2.PlayFX();
	}

	public void Reset()
	{
		HaveCheckPoint = false;
		_lastPlatform = null;
		_lastActivePlatform = null;

		GameManager.CheckPointFlag.Hide(true);
	}
}
