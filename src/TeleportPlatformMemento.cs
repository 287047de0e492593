/*
 * Extends the basic snapshot with the name of the linked teleport platform and a color split into
 * red, green, blue and alpha floats.
 */
using UnityEngine;

[System.Serializable]
public class TeleportPlatformMemento : BasicMemento
{
    public TeleportPlatformMemento(string name, Vector3 position, Vector3 rotation, ReusableObjectType reusableObjectType, string otherPlatformName, Color color)
        : base(name, position, rotation, reusableObjectType)
    {
        ColorG = color.g;
        ColorR = color.r;
        ColorB = color.b;
        ColorA = color.a;
        OtherPlatformName = otherPlatformName;
    }

    /// <summary>
    /// The link is kept as a name string rather than an object reference.
    /// </summary>
    public string OtherPlatformName
    {
        get;
        private set;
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
