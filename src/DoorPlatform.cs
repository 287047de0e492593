/*
 * Pooled door that blocks with its own collider until Open is called, then plays "open", turns
 * that collider off and enables the child named "OpenCollider" instead. Activate must run before
 * Deactivate or Open, since it is the only place that looks up the sprite and the child collider.
 * Deactivate puts both colliders and the sprite back to their closed state before parking the
 * object and returning it to the factory.
 */
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using UnityEngine;

public class DoorPlatform : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    PackedSprite _sprite;

    GameObject _openCollider;

    // Use this for initialization
    void Start()
    {
        if (Application.loadedLevelName != "gameplay")
            Activate();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Activate()
    {
        if (_sprite == null)
            _sprite = GetComponent<PackedSprite>();
        if (_openCollider == null)
            _openCollider = transform.FindChild("OpenCollider").gameObject;

        _openCollider.gameObject.active = false;

        gameObject.active = true;
        IsActive = true;

        // Initial Sprite
        _sprite.PlayAnim("idle");

        // Initial Collider
        collider.enabled = true;
    }

    public void Deactivate()
    {
        // Reset collider
        _openCollider.gameObject.active = false;
        // DoorTriggerPlatform reads this collider's enabled flag to tell whether the door is still
        // closed.
        collider.enabled = false;

        // Resetsprite
        _sprite.RevertToStatic();

        // Reset Position and deactivate
        transform.position = new Vector3(0.0f, 0.0f, -200.0f);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);

        gameObject.active = false;
    }


    public ReusableObjectType Type
    {
        get { return ReusableObjectType.DoorPlatform; }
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

    public void Open()
    {
        // Animate + Collider
        _sprite.PlayAnim("open");
        collider.enabled = false;
        _openCollider.gameObject.active = true;
    }
}
