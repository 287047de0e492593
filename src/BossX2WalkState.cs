/*******************************************************************************
 * Trigger needed to move BossX2 to a specif place for his second attack.
 * This only apply for BossX2 and should't be used with other purpose
 */
using UnityEngine;
using System;

[Serializable]
public class BossX2WalkState {

    public float[] TriggerPosition; 

    public float TriggerRotation;

    public float[] EndPosition; 
    
    public float Speed;
    
    public BossX2WalkState() {
        TriggerPosition = new float[] { 2.0f, 0.0f, 0.0f };
        EndPosition = new float[3];
        Speed = 1.0f;
        TriggerRotation = 0.0f;
    }
    
    public override string ToString() {
        return string.Format("p({4},{5},{6})-v{7} ==> t({0},{1},{2},{3})", 
            TriggerPosition[0],
            TriggerPosition[1],
            TriggerPosition[2],
            Mathf.Round(TriggerRotation),
            EndPosition[0],
            EndPosition[1],
            EndPosition[2],
            Speed);
    }
}
