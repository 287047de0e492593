/*
 * A pooled platform with no per-frame logic: it shows an idle animation, switches to active while
 * a Player-tagged object touches it, and saves or restores its name, position and rotation through
 * BasicMemento. Activate caches the PackedSprite that the collision handlers use, and Deactivate
 * parks the object at z -200 and returns it to GameManager.ReusableObjectsFactory.
 */
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using UnityEngine;

public class BrakePlatform : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    private PackedSprite _sprite;

    void Start()
    {
        if (Application.loadedLevelName != "gameplay") Activate();
    }

    void Update () 
    {
        
    }

    #region IReusableObject<ReusableObjectType> Members

    public void Activate()
    {
        if (_sprite == null)
        {
            _sprite = GetComponent<PackedSprite>();
        }

        gameObject.active = true;
        IsActive = true;
        _sprite.PlayAnim("idle");
    }

    public void Deactivate()
    {
        transform.position = new Vector3(0, 0, -200);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.active = false;
    }

    public ReusableObjectType Type
    {
        get { return ReusableObjectType.BrakePlatform; }
    }

    public bool IsActive
    {
        get;
        private set;
    }

    #endregion

    #region IOriginator Members

    /// <summary>
    /// The cast throws InvalidCastException for any memento that is not a BasicMemento.
    /// </summary>
    public void SetMemento(IMemento memento)
    {
        BasicMemento state = (BasicMemento)memento;
        transform.position = new Vector3(state.X, state.Y, state.Z);
        transform.eulerAngles = new Vector3(state.RotationX, state.RotationY, state.RotationZ);
        name = state.Name;
    }

    public IMemento CreateMemento()
    {
        return new BasicMemento(name, transform.position, transform.rotation.eulerAngles, ReusableObjectType.BrakePlatform);
    }

    #endregion


    /// <summary>
    /// Relies on _sprite, which is only assigned in Activate.
    /// </summary>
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
