/*
 * Snapshot of a saw that moves along a sequence of points: the first point becomes the base
 * position, and every point is kept as an [x, y, z] float array.
 */
using FrozenFramework.Patterns;
using System;
using UnityEngine;

[Serializable]
public class CircularSawMemento : BasicMemento
{
    public CircularSawMemento(string name, Vector3[] sequencePositions, Vector3 rotation, ReusableObjectType reusableObjectType)
        : base(name, sequencePositions[0], rotation, reusableObjectType)
    {
        // Needs at least one point, because an empty array fails on sequencePositions[0] in the
        // base call.
        SequencePositions = new float[sequencePositions.Length][];

        for (int i = 0; i < SequencePositions.Length; i++)
        {
            SequencePositions[i] = new float[] { sequencePositions[i].x, sequencePositions[i].y, sequencePositions[i].z };
        }

    }
    
    public float[][] SequencePositions
    {
        get;
        private set;
    }
}
