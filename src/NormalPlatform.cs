/*
 * Pooled plain platform that picks a random idle animation each time it is activated and has no
 * collision behaviour. Its memento methods save and restore its name, position and rotation, and
 * Deactivate parks it at z = -200 and returns it to the factory.
 */
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using UnityEngine;

public class NormalPlatform : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    PackedSprite _sprite;

    // Use this for initialization
    void Start()
    {
        if (Application.loadedLevelName != "gameplay")
            Activate();
    }
    public void Activate()
    {
        gameObject.active = true;
        IsActive = true;

        if (_sprite == null)
            _sprite = GetComponent<PackedSprite>();
        // Random.Range with int bounds excludes the upper bound, so a sprite with 3 animations
        // plays "idle0", "idle1" or "idle2".
        _sprite.PlayAnim("idle" + Random.Range(0, _sprite.animations.Length));
    }

    public void Deactivate()
    {
        transform.position = new Vector3(0.0f, 0.0f, -200.0f);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.active = false;
    }


    public ReusableObjectType Type
    {
        get { return ReusableObjectType.NormalPlatform; }
    }

    public bool IsActive
    {
        get;
        private set;
    }


    public void SetMemento(IMemento memento)
    {
        BasicMemento mementoConverted = (BasicMemento)memento;

        transform.position = new Vector3(mementoConverted.X, mementoConverted.Y, mementoConverted.Z);
		transform.eulerAngles = new Vector3(mementoConverted.RotationX, mementoConverted.RotationY, mementoConverted.RotationZ);
        name = mementoConverted.Name;
    }

    public IMemento CreateMemento()
    {
        return new BasicMemento(name, transform.position, transform.rotation.eulerAngles, Type);
    }
}
