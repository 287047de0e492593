/*
 * A pooled trigger linked by name to a BridgePlatform: ActivateTrigger closes that bridge and
 * switches the trigger sprite to on. The trigger's tint is stored as MyColor on activation and
 * saved with its placement in a BridgeTriggerPlatformMemento. SetMemento reapplies the tint and
 * then runs Start, which activates the object outside the gameplay scene. Deactivate drops the
 * cached bridge so that a reused trigger looks it up again under its new name.
 */
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using UnityEngine;

public class BridgeTriggerPlatform : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    private PackedSprite _packedSprite;
    private BridgePlatform _bridgePlatform;
    
    public BridgeTriggerPlatform()
    {
    }

    /// <summary>
    /// Captured from the sprite in Activate; CreateMemento saves this value rather than the
    /// sprite's current color.
    /// </summary>
    public Color MyColor
    {
        get;
        private set;
    }

    void Start()
    {
        if (Application.loadedLevelName != "gameplay") Activate();
    }

    void Update()
    {
    }

    public BridgePlatform BridgePlatform
    {
        get
        {
            // Finds the bridge by this object's name with every occurrence of Trigger removed, so
            // BridgeTrigger2 maps to Bridge2. The result is cached until Deactivate.
            if (_bridgePlatform == null) _bridgePlatform = GameObject.Find(name.Replace("Trigger", string.Empty)).GetComponent<BridgePlatform>();
            return _bridgePlatform;
        }
    }

    /// <summary>
    /// Depends on Activate having cached _packedSprite.
    /// </summary>
    public void ActivateTrigger()
    {
        BridgePlatform.Close();
        _packedSprite.PlayAnim("on");
    }
    #region IReusableObject<ReusableObjectType> Members

    public void Activate()
    {
        gameObject.active = true;
        IsActive = true;
        if(_packedSprite == null)
        {
            _packedSprite = GetComponent<PackedSprite>();
        }
        MyColor = _packedSprite.color;
    }

    public void Deactivate()
    {
        _bridgePlatform = null;
        _packedSprite.PlayAnim("off");
        transform.position = new Vector3(0, 0, -200);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.active = false;
    }

    public ReusableObjectType Type
    {
        get { return ReusableObjectType.BridgeTriggerPlatform; }
    }

    public bool IsActive
    {
        get;
        private set;
    }

    #endregion

    #region IOriginator Members

    public void SetMemento(IMemento memento)
    {
        BridgeTriggerPlatformMemento state = (BridgeTriggerPlatformMemento)memento;
        transform.position = new Vector3(state.X, state.Y, state.Z);
        transform.eulerAngles = new Vector3(state.RotationX, state.RotationY, state.RotationZ);
        name = state.Name;
        if (_packedSprite == null)
        {
            _packedSprite = GetComponent<PackedSprite>();
        }
        _packedSprite.Color = new Color(state.ColorR, state.ColorG, state.ColorB, state.ColorA);

        Start();
    }

    public IMemento CreateMemento()
    {
        return new BridgeTriggerPlatformMemento(name, transform.position, transform.rotation.eulerAngles, ReusableObjectType.BridgeTriggerPlatform, MyColor);
    }

    #endregion
}
