/*
 * Pooled platform that shows its static sprite at rest and plays the "active" animation while an
 * object tagged "Player" is in contact with it. Activate and Deactivate move it in and out of use,
 * and the two memento methods save and restore its name, position and rotation for level data.
 */
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using UnityEngine;

public class DirectionSwitchPlatform : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    PackedSprite _sprite;

    void Start()
    {
        // Outside the "gameplay" scene the platform switches itself on; inside it, it stays idle
        // until its owner calls Activate.
        if(Application.loadedLevelName != "gameplay")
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
        _sprite.RevertToStatic();
    }

    public void Deactivate()
    {
        // Parks the object at z = -200, out of the play area, before returning it to the factory
        // and disabling it.
        transform.position = new Vector3(0.0f, 0.0f, -200.0f);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.active = false;
    }


    public ReusableObjectType Type
    {
        get { return ReusableObjectType.DirectionSwitchPlatform; }
    }

    public bool IsActive
    {
        get;
        private set;
    }


    public void SetMemento(IMemento memento)
    {
        // A memento of any other type throws InvalidCastException.
        BasicMemento mementoConverted = (BasicMemento)memento;

        transform.position = new Vector3(mementoConverted.X, mementoConverted.Y, mementoConverted.Z);
		transform.eulerAngles = new Vector3(mementoConverted.RotationX, mementoConverted.RotationY, mementoConverted.RotationZ);
        name = mementoConverted.Name;
    }

    public IMemento CreateMemento()
    {
        return new BasicMemento(name, transform.position, transform.rotation.eulerAngles, ReusableObjectType.DirectionSwitchPlatform);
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
            _sprite.RevertToStatic();
        }
    }
}
