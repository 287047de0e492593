/*
 * Switch that opens a paired DoorPlatform found by name: the door is the GameObject whose name is
 * this trigger's name with "Trigger" removed. ActivateTrigger opens the door only while its main
 * collider is still enabled, so it plays the door sound, calls DoorPlatform.Open and shows the
 * "on" sprite once per closed door. The cached door reference is cleared on Activate and
 * Deactivate because pooled instances are renamed through SetMemento.
 */
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using UnityEngine;

public class DoorTriggerPlatform : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    PackedSprite _sprite;
    GameObject _doorPlatform;

    public GameObject DoorPlatform
    {
        get
        {
            // Example: a trigger named "Door2Trigger" looks up "Door2"; the result is cached until
            // Activate or Deactivate clears it, and stays null if no such object exists.
            if (_doorPlatform == null)
                _doorPlatform = GameObject.Find(name.Replace("Trigger", string.Empty));
            return _doorPlatform;
        }
    }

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

    public void ActivateTrigger()
    {
        // Open disables this collider, so a second call after the door has opened does nothing.
        if (DoorPlatform.collider.enabled)
        {
            if (GameManager.FX_Door != null)
                GameManager.FX_Door.PlayFX();

            DoorPlatform.GetComponent<DoorPlatform>().Open();

            // Animar sprite
            _sprite.PlayAnim("on");
        }
    }

    public void Activate()
    {
        if (_sprite == null)
            _sprite = GetComponent<PackedSprite>();

        gameObject.active = true;
        IsActive = true;

        // Reset
        _doorPlatform = null;
    }

    public void Deactivate()
    {
        // Reset
        _doorPlatform = null;

        // Animar sprite
        _sprite.PlayAnim("off");

        // Reset Position and deactivate
        transform.position = new Vector3(0.0f, 0.0f, -200.0f);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);

        gameObject.active = false;
    }


    public ReusableObjectType Type
    {
        get { return ReusableObjectType.DoorTriggerPlatform; }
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
