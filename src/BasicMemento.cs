/*
 * Holds a serializable snapshot of a placed object: its name, its position and Euler rotation
 * stored as separate floats, and its ReusableObjectType. Originators fill one in CreateMemento and
 * read it back in SetMemento, and the other memento classes derive from it to add their own
 * fields.
 */
using FrozenFramework.Patterns;
using System;
using UnityEngine;

[Serializable]
public class BasicMemento : IMemento
{
    public BasicMemento(string name, Vector3 position, Vector3 rotation, ReusableObjectType reusableObjectType)
	{
        Name = name;
        X = position.x;
        Y = position.y;
        Z = position.z; 
        RotationX = rotation.x;
        RotationY = rotation.y;
        RotationZ = rotation.z;
        ReusableObjectType = reusableObjectType;
	}

    public string Name
    {
        get;
        private set;
    }

    public float X
    {
        get;
        private set;
    }

    public float Y
    {
        get;
        private set;
    }

    public float Z
    {
        get;
        private set;
    }

    public ReusableObjectType ReusableObjectType
    {
        get;
        private set;
    }

    public float RotationX
    {
        get;
        private set;
    }

    public float RotationY
    {
        get;
        private set;
    }

    public float RotationZ
    {
        get;
        private set;
    }

    /// <summary>
    /// Only RotationZ is included: name Saw, position (1, 2, 0) and z rotation 90 give [Name=Saw,
    /// position(1, 2, 0), RotationZ=90].
    /// </summary>
    public override string ToString()
    {
        return string.Format("[Name={0}, position({1}, {2}, {3}), RotationZ={4}]", Name, X, Y, Z, RotationZ);
    }
}
