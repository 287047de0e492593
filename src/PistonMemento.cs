/*
 * Snapshot of a piston that moves between two points: the base position holds the charge point,
 * the Strike fields hold the strike point's coordinates, and two speeds are kept for the charge
 * and strike moves.
 */
using FrozenFramework.Patterns;
using System;
using UnityEngine;

[Serializable]
public class PistonMemento : BasicMemento
{
    public PistonMemento(string name, Vector3 chargePosition, Vector3 strikePosition, float chargeSpeed, float strikeSpeed, Vector3 rotation, ReusableObjectType reusableObjectType)
        : base(name, chargePosition, rotation, reusableObjectType)
    {
        StrikeX = strikePosition.x;
        StrikeY = strikePosition.y;
        StrikeZ = strikePosition.z;
        ChargeSpeed = chargeSpeed;
        StrikeSpeed = strikeSpeed;
    }

    public float StrikeX
    {
        get;
        private set;
    }

    public float StrikeY
    {
        get;
        private set;
    }

    public float StrikeZ
    {
        get;
        private set;
    }
    
    public float ChargeSpeed
    {
        get;
        private set;
    }

    public float StrikeSpeed
    {
        get;
        private set;
    }


}
