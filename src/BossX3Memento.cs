/*
 * Extends the basic snapshot with a lives count and always tags it as ReusableObjectType.BossX3.
 */
using System;
using UnityEngine;

[Serializable]
public class BossX3Memento : BasicMemento
{
    public BossX3Memento(string name, Vector3 position, Vector3 rotation, int lives)
        : base(name, position, rotation, ReusableObjectType.BossX3)
    {
        Lives = lives;
    }

    public int Lives
    {
        get;
        private set;
    }
}
