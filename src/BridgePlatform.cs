/*
 * A pooled bridge that starts open and is closed once through Close. While the bridge is open, the
 * LeftCollider and RightCollider children are enabled and the sprite plays off. Close disables
 * those children, enables the bridge's own collider, plays on and, when one exists, the bridge
 * sound effect. Activate must run before Close because it finds and caches the children and the
 * sprite. Placement is saved and restored through BasicMemento.
 */
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using UnityEngine;

public class BridgePlatform : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    private PackedSprite _sprite;
    private GameObject _leftCollider;
    private GameObject _rightCollider;
    /// <summary>
    /// Makes Close act only once per activation; Activate resets it.
    /// </summary>
    private bool _isClosed;

    void Start()
    {
        if (Application.loadedLevelName != "gameplay") Activate();
    }

    void Update()
    {
    }

    #region IReusableObject<ReusableObjectType> Members

    public void Activate()
    {
        if (_sprite == null)
        {
            _sprite = GetComponent<PackedSprite>();
        }
        if (_leftCollider == null)
        {
            _leftCollider = transform.FindChild("LeftCollider").gameObject;
        }
        if (_rightCollider == null)
        {
            _rightCollider = transform.FindChild("RightCollider").gameObject;
        }

        _leftCollider.active = true;
        _rightCollider.active = true;
        gameObject.active = true;
        IsActive = true;
        _sprite.PlayAnim("off");
        _isClosed = false;
    }

    public void Deactivate()
    {
        // The bridge's own collider is only turned on in Close, so switching it off here leaves a
        // reused bridge open again.
        collider.enabled = false;
        GetComponent<PackedSprite>().PlayAnim("off");
        transform.position = new Vector3(0, 0, -200);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.active = false;
    }

    public ReusableObjectType Type
    {
        get { return ReusableObjectType.BridgePlatform; }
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
        BasicMemento state = (BasicMemento)memento;
        transform.position = new Vector3(state.X, state.Y, state.Z);
        transform.eulerAngles = new Vector3(state.RotationX, state.RotationY, state.RotationZ);
        name = state.Name;

    }

    public IMemento CreateMemento()
    {
        return new BasicMemento(name, transform.position, transform.rotation.eulerAngles, ReusableObjectType.BridgePlatform);
    }
    #endregion

    public void Close()
    {
        if (_isClosed == false)
        {
            // The effect is skipped when GameManager.FX_Bridge is null, but the bridge still
            // closes.
            if (GameManager.FX_Bridge != null) GameManager.FX_Bridge.PlayFX();

            _leftCollider.active = false;
            _rightCollider.active = false;
            collider.enabled = true;
            _sprite.PlayAnim("on");
            _isClosed = true;
        }
    }
}
