/*
 * Extends the basic snapshot with a draw layer and with the x and y of a camera position and of a
 * scale, dropping their z values; for example, scale (2, 3, 1) is stored as [2, 3].
 */
using System;
using UnityEngine;

[Serializable]
public class DefaultEnvironmentMemento : BasicMemento
{
    public DefaultEnvironmentMemento(string name, Vector3 position, Vector3 rotation, ReusableObjectType reusableObjectType, int drawLayer, Vector3 camPosition, Vector3 scale)
        : base(name, position, rotation, reusableObjectType)
    {
        DrawLayer = drawLayer;
        CamRef = new float[] { camPosition.x, camPosition.y };
        Scale = new float[] { scale.x, scale.y };
    }

    public float[] CamRef
    {
        get;
        private set;
    }

    public int DrawLayer
    {
        get;
        private set;
    }

    public float[] Scale
    {
        get;
        private set;
    }
}
