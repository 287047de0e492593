/*
 * Pooled platform that plays "idle" at rest and "active" while an object tagged "Player" is in
 * contact with it, going back to "idle" when contact ends. Outside the "gameplay" scene it
 * activates itself in Start; in that scene its owner calls Activate and Deactivate, and the
 * memento methods save and restore its name, position and rotation.
 */
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using UnityEngine;

public class DoubleJumpPlatform : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    PackedSprite _sprite;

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

        gameObject.active = true;
        IsActive = true;

        // Initial Sprite
        _sprite.PlayAnim("idle");
    }

    public void Deactivate()
    {
        // Parks the object at z = -200 before returning it to the factory and disabling it; the
        // sprite is left as it was and is reset to "idle" by the next Activate.
        transform.position = new Vector3(0.0f, 0.0f, -200.0f);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.active = false;
    }


    public ReusableObjectType Type
    {
        get { return ReusableObjectType.DoubleJumpPlatform; }
    }

    public bool IsActive
    {
        get;
        private set;
    }


    public void SetMemento(IMemento memento)
    {
        // Throws InvalidCastException for any memento that is not a BasicMemento.
        BasicMemento mementoConverted = (BasicMemento)memento;

        transform.position = new Vector3(mementoConverted.X, mementoConverted.Y, mementoConverted.Z);
		transform.eulerAngles = new Vector3(mementoConverted.RotationX, mementoConverted.RotationY, mementoConverted.RotationZ);
        name = mementoConverted.Name;
    }

    public IMemento CreateMemento()
    {
        return new BasicMemento(name, transform.position, transform.rotation.eulerAngles, ReusableObjectType.DoubleJumpPlatform);
    }

    public void OnCollisionEnter(Collision collision)
    {
        string tag = collision.gameObject.tag;

        if (tag == "Player")
        {
            _sprite.PlayAnim("active");
        }
    }

    public void OnCollisionExit(Collision collision)
    {
        string tag = collision.gameObject.tag;

        if (tag == "Player")
        {
            _sprite.PlayAnim("idle");
        }
    }
}
