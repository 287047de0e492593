/*
 * Extends the basic snapshot with a color split into four floats, red, green, blue and alpha,
 * which BridgeTriggerPlatform.SetMemento recombines into a Color.
 */
using UnityEngine;

[System.Serializable]
public class BridgeTriggerPlatformMemento : BasicMemento
{
    public BridgeTriggerPlatformMemento(string name, Vector3 position, Vector3 rotation, ReusableObjectType reusableObjectType, Color color)
        : base(name, position, rotation, reusableObjectType)
    {
        ColorG = color.g;
        ColorR = color.r;
        ColorB = color.b;
        ColorA = color.a;        
    }

    public float ColorG
    {
        get;
        private set;
    }

    public float ColorR
    {
        get;
        private set;
    }

    public float ColorB
    {
        get;
        private set;
    }

    public float ColorA
    {
        get;
        private set;
    }

}
