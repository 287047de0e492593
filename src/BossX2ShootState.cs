/*
 * Stores one step of the horn pattern: where the next shoot trigger goes, the point the horn
 * steers toward, and its speed. ToString formats these with the trigger rotation rounded.
 */
using UnityEngine;

[System.Serializable]
public class BossX2ShootState {
	public float[] TriggerPosition;
	public float TriggerRotation;
	public float[] TargetPosition;
	public float Speed;

	public
	BossX2ShootState ()
	{
		TriggerPosition = new float[3];
		TargetPosition = new float[3];
		TriggerRotation = 0;
		Speed = 1;
	}

	public override string ToString ()
	{
		return string.Format ("trg({0},{1},{2},{3})-tgt({4},{5},{6})-v{7}", 
		                      TriggerPosition [0],TriggerPosition [1],TriggerPosition [2], Mathf.Round(TriggerRotation),
		                      TargetPosition [0],TargetPosition [1],TargetPosition [2], Speed);
	}
}
