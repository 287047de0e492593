/*
 * Runs a trap platform that, once Break is called, disables its collider, plays a "break"
 * animation and falls under gravity until that animation ends and the platform deactivates itself.
 * Update integrates the fall by hand each frame rather than through a rigidbody. Activate resets
 * the breaking state and the collider so that a reused platform starts whole. Outside the
 * "gameplay" scene, Start activates it itself.
 */
using UnityEngine;
using System;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;

public class TrapPlatform
    : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    #region Attributes

    private PackedSprite _sprite;

    private bool _isBreaking;
    private Vector3 _speed;

    #endregion

    #region Monobehaviour methods

    void Start()
    {
        if (Application.loadedLevelName != "gameplay")
            Activate();
    }

    public void Update()
    {        
        if (_isBreaking)
        {
            // Velocity gains gravity times the frame time, then position moves by velocity times
            // the frame time. The fall therefore speeds up each frame, starting from the zero
            // velocity set in Break.
            _speed += Physics.gravity * Time.deltaTime;
            transform.position += _speed * Time.deltaTime;
        }
    }

    #endregion

    #region Public methods
    
    public void Break()
    {
        if (GameManager.FX_Trap != null)
            GameManager.FX_Trap.PlayFX();

        // With the collider disabled, the breaking platform no longer collides with anything as it
        // falls.
        this.collider.enabled = false;
        _sprite.PlayAnim("break");
        _isBreaking = true;
        _speed = Vector3.zero;
    }

    #endregion

    #region IReusableObject

    public ReusableObjectType Type { get { return ReusableObjectType.TrapPlatform; } }
    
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
        return new BasicMemento(name, transform.position, transform.rotation.eulerAngles, ReusableObjectType.TrapPlatform);
    }

    public void Activate()
    {
        _isBreaking = false;

        if (_sprite == null)
        {
            _sprite = GetComponent<PackedSprite>();
            _sprite.SetAnimCompleteDelegate(AnimCompleteDelegate);
        }
            
        gameObject.active = true;
        IsActive = true;

        _sprite.PlayAnim("idle");

        this.collider.enabled = true;
    }

    public void Deactivate()
    {
        this.transform.position = new Vector3(0f, 0f, -200f);
        IsActive = false;

        // Without a GameManager instance, the object is destroyed instead of being passed to the
        // factory.
        if(GameManager.HaveInstance)
            GameManager.ReusableObjectsFactory.DownReusableObject(this);
        else
            Destroy(this.gameObject);

        gameObject.active = false;
    }

    #endregion
    
    #region Collision

    public void OnCollisionEnter(Collision collision)
    {
        string tagName = collision.gameObject.tag;
        if (tagName == "Player")
        {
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

    /// <summary>
    /// Registered in Activate; the end of the "break" animation is what retires a broken trap.
    /// </summary>
    private void AnimCompleteDelegate(SpriteBase sprite)
    {
        if (_sprite.GetCurAnim().name == "break")
        {
            Deactivate();
        }
    }
}
