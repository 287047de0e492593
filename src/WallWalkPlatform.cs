/*
 * Runs a platform that plays an "idle" animation, switches to "active" while the player touches
 * it, and switches back when the player leaves. It can be saved to and restored from a
 * BasicMemento carrying its name, position and rotation. Outside the "gameplay" scene Start
 * activates it itself; elsewhere it stays inactive until Activate is called.
 */
using UnityEngine;
using System;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;

public class WallWalkPlatform 
    : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    #region Attributes

    private PackedSprite _sprite;

    #endregion

    #region Monobehaviour methods

    void Start()
    {
        if (Application.loadedLevelName != "gameplay")
            Activate();
    }

    void Update()
    {

    }

    #endregion

    #region IReusableObject
    
    public ReusableObjectType Type { get { return ReusableObjectType.WallWalkPlatform; } }
    
    public bool IsActive { get; private set; }

    public void SetMemento(IMemento memento)
    {
        BasicMemento mem = memento as BasicMemento;

        transform.position = new Vector3(mem.X, mem.Y, mem.Z);
        transform.eulerAngles = new Vector3(mem.RotationX, mem.RotationY, mem.RotationZ);

        name = mem.Name;
    }

    public IMemento CreateMemento()
    {
        return new BasicMemento(name, transform.position, transform.rotation.eulerAngles, ReusableObjectType.WallWalkPlatform);
    }

    public void Activate()
    {
        // The sprite is looked up lazily on first activation, so the collision handlers depend on
        // Activate having run first.
        if (_sprite == null)
            _sprite = GetComponent<PackedSprite>();

        gameObject.active = true;
        IsActive = true;

        _sprite.PlayAnim("idle");
    }

    public void Deactivate()
    {
        this.transform.position = new Vector3(0f, 0f, -200f);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.active = false;
    }

    #endregion
    
    #region Collision

    public void OnCollisionEnter(Collision collision)
    {
        string tagName = collision.gameObject.tag;
        if (tagName == "Player")
        {
            // Only objects tagged "Player" change the animation; other contacts are ignored.
            _sprite.PlayAnim("active");
        }
    }

    public void OnCollisionExit(Collision collision)
    {
        string tagName = collision.gameObject.tag;
        if (tagName == "Player")
        {
            _sprite.PlayAnim("idle");
        }
    }

    #endregion
}
