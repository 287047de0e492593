/*
 * Extends the basic snapshot with a direction vector and a gravity vector, each flattened into X,
 * Y and Z floats, so that both can be restored along with the object's position and rotation.
 */
using FrozenFramework.Patterns;
using System;
using UnityEngine;

[Serializable]
public class X1Memento : BasicMemento
{
    public X1Memento(string name, Vector3 position, Vector3 direction, Vector3 gravity, Vector3 rotation, ReusableObjectType reusableObjectType)
        : base(name, position, rotation, reusableObjectType)
    {
        DirectionX = direction.x;
        DirectionY = direction.y;
        DirectionZ = direction.z;
        GravityX = gravity.x;
        GravityY = gravity.y;
        GravityZ = gravity.z;
    }

    public float DirectionX
    {
        get;
        private set;
    }

    public float DirectionY
    {
        get;
        private set;
    }

    public float DirectionZ
    {
        get;
        private set;
    }
    
    public float GravityX
    {
        get;
        private set;
    }

    public float GravityY
    {
        get;
        private set;
    }

    public float GravityZ
    {
        get;
        private set;
    }
}
