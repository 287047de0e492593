/*
 * Runs a teleport platform linked by name to a partner platform. It gives the position a player
 * should be moved to and shows an "active" animation while the player touches it. The partner is
 * found with GameObject.Find and cached until Deactivate clears it, so a restored memento can
 * point the platform at a different partner. The memento carries the partner name in addition to
 * the usual name, position and rotation.
 */
using UnityEngine;
using System;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;

public class TeleportPlatform
    : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    #region Attributes

    public string _otherTeleportPlatformName;

    private PackedSprite _sprite;

    private GameObject _otherPlatform;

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

    /// <summary>
    /// Keeps the player's offset from this platform. For example, a player at (3,1,0) on a platform
    /// at (2,0,0), with the partner at (10,5,0), is sent to (11,6,0).
    /// </summary>
    public Vector3 TeleportPosition(Transform player)
    {
        if (_otherPlatform == null)
            _otherPlatform = GameObject.Find(_otherTeleportPlatformName);

        return _otherPlatform.transform.position + (player.position - this.transform.position);
    }
    
    public ReusableObjectType Type { get { return ReusableObjectType.TeleportPlatform; } }
    
    public bool IsActive { get; private set; }

    public void SetMemento(IMemento memento)
    {
        TeleportPlatformMemento mem = memento as TeleportPlatformMemento;

        transform.position = new Vector3(mem.X, mem.Y, mem.Z);
        transform.eulerAngles = new Vector3(mem.RotationX, mem.RotationY, mem.RotationZ);

        name = mem.Name;

        if (_sprite == null)
            _sprite = GetComponent<PackedSprite>();

        _otherTeleportPlatformName = mem.OtherPlatformName;

        // Calling Start here activates a restored platform outside the "gameplay" scene; inside
        // that scene, activation is left to the caller.
        Start();
    }

    public IMemento CreateMemento()
    {
        return new TeleportPlatformMemento(name, transform.position, transform.rotation.eulerAngles, ReusableObjectType.TeleportPlatform, _otherTeleportPlatformName, Color.white);
    }

    public void Activate()
    {
        if (_sprite == null)
            _sprite = GetComponent<PackedSprite>();

        if (_otherPlatform == null)
            _otherPlatform = GameObject.Find(_otherTeleportPlatformName);

        gameObject.active = true;
        IsActive = true;

        _sprite.PlayAnim("idle");
    }

    public void Deactivate()
    {
        // Dropping the cached partner forces a fresh lookup by name on the next activation or
        // teleport.
        _otherPlatform = null;

        transform.position = new Vector3(0f, 0f, -200f);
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
