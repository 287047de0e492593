/*
 * Immutable record of one serialized level: package and number parsed from its asset name, plus
 * the raw memento bytes.
 */
using System.Runtime.Serialization.Formatters.Binary;
using FrozenFramework;
using UnityEngine;
using FrozenFramework.Patterns;

public class Level
{
    public Level(int package, int number, byte[] bytes)
    {
        Package = package;
        Number = number;
        Bytes = bytes;
    }

    public int Package { get; private set; }
    public int Number { get; private set; }
    public byte[] Bytes { get; private set; }
}
