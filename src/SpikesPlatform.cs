/*
 * Runs a spike platform that animates and drives the shock sound effect only while the player is
 * near, and that can be saved to and restored from a BasicMemento. Update finds the player by name
 * once, then compares the distance each frame against two thresholds so the animation does not
 * flicker at the edge. Activate and Deactivate switch the object, its animation and the shock
 * effect on and off together. Outside the "gameplay" scene, Start activates the platform itself.
 */
using UnityEngine;
using System;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;

public class SpikesPlatform 
    : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    #region Attributes

    private PackedSprite _sprite;
    private Transform _player;

    /// <summary>
    /// True while the "active" animation has been started and not yet stopped. Update uses it so
    /// that PlayAnim and StopAnim are each called once per crossing, not every frame.
    /// </summary>
    private bool _onAnim;

    #endregion

    #region Monobehaviour methods

    private void Start()
    {
        if (Application.loadedLevelName != "gameplay")
            Activate();
    }

    private void Update()
    {
        if (IsActive)
        {
            if (_player == null)
            {
                GameObject playerObject = GameObject.Find("Player");

                if (playerObject == null)
                    return;

                _player = playerObject.transform;
            }

            float distance = Vector3.Distance(transform.position, _player.position);

            // The animation stops above 30 but starts only below 25. A platform at distance 27
            // keeps whatever state it had, so small movements around one threshold don't keep
            // restarting it.
            if (_onAnim && distance > 30f)
            {
                _sprite.StopAnim();
                _onAnim = false;
            }

            if (!_onAnim && distance < 25f)
            {
                _sprite.PlayAnim("active");

                _onAnim = true;
            }

            if (distance < 30f && GameManager.FX_ShockArea != null)
                GameManager.FX_ShockArea.UpdateVolume(distance);
        }
    }

    #endregion

    #region IReusableObject
    
    public ReusableObjectType Type { get { return ReusableObjectType.SpikesPlatform; } }
    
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
        return new BasicMemento(name, transform.position, transform.rotation.eulerAngles, ReusableObjectType.SpikesPlatform);
    }

    public void Activate()
    {
        if (_sprite == null)
            _sprite = GetComponent<PackedSprite>();

        gameObject.active = true;
        IsActive = true;

        if (GameManager.FX_ShockArea != null)
            GameManager.FX_ShockArea.PlayFX();

        _sprite.Hide(false);

        _sprite.PlayAnim("active");

        _onAnim = true;
    }

    public void Deactivate()
    {
        this.transform.position = new Vector3(0f, 0f, -200f);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.active = false;
        _onAnim = false;
        _sprite.StopAnim();

        if (GameManager.FX_ShockArea != null)
            GameManager.FX_ShockArea.StopFX();
    }

    #endregion

}
