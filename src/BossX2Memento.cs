/*
 * Extends the basic snapshot with a boss's remaining lives and arrays of walk, shoot and saw
 * states; the arrays are stored as the same references the caller passed, not as copies.
 */
using System;
using UnityEngine;

[Serializable]
public class BossX2Memento : BasicMemento 
{
    public BossX2Memento(string name, Vector3 position, Vector3 rotation, ReusableObjectType type, int lives, BossX2WalkState[] walkStates, BossX2ShootState[] shootStates, BossX2SawState[] sawStates)
        : base(name, position, rotation, type)
    {
        Lives = lives;
        BossX2WalkState = walkStates;
        BossX2ShootState = shootStates;
        BossX2SawState = sawStates;
    }

    public int Lives
    {
        get;
        private set;
    }

    public BossX2WalkState[] BossX2WalkState
    {
        get;
        private set;
    }

    public BossX2ShootState[] BossX2ShootState
    {
        get;
        private set;
    }

    public BossX2SawState[] BossX2SawState
    {
        get;
        private set;
    }
}
