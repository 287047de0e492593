/*
 * Stores one step of the saw pattern: the trigger pose for the next launch, the target, the sweep
 * speed, the cross semi-axis B and the turn direction.
 */
using UnityEngine;

[System.Serializable]
public class BossX2SawState {
	public float[] TriggerPosition;
	public float TriggerRotation;
	public float[] TargetPosition;
	public float Speed;
	public float B;
	public BossX2Saw.Rotation Rotation;

	public
	BossX2SawState ()
	{
		TriggerPosition = new float[3];
		TargetPosition = new float[3];
		TriggerRotation = 0;
		Speed = 1.4f;
		B = 7;
		Rotation = BossX2Saw.Rotation.CW;
	}
	
	/// <summary>
	/// Formats the step compactly with the trigger rotation rounded, for example
	/// "trg(0,0,0,0)-tgt(0,0,0)-v1.4-b7-rCW".
	/// </summary>
	public override string ToString ()
	{
		return string.Format ("trg({0},{1},{2},{3})-tgt({4},{5},{6})-v{7}-b{8}-r{9}", 
		                      TriggerPosition [0],TriggerPosition [1],TriggerPosition [2], Mathf.Round(TriggerRotation),
		                      TargetPosition [0],TargetPosition [1],TargetPosition [2], Speed, B, Rotation);
	}
}
