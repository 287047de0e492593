/*
 * Runs a TNT platform that starts a fuse animation when the player or the BossX3 object touches
 * it, explodes when that animation ends, and then deactivates itself. The collision handlers
 * record who is touching and start the fuse only once. The sprite's animation-complete callback
 * drives the steps from "active" to ExplodeNow to Deactivate. The explosion hits only whoever is
 * still in contact at that moment, and the player is checked before the boss. Outside the
 * "gameplay" scene, Start activates the platform itself.
 */
using UnityEngine;
using System;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;

public class TNTPlatform 
    : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    #region Attributes

    private PackedSprite _sprite;

    private bool _playerInside;
    private bool _bossX3Inside;
    /// <summary>
    /// Set once the fuse starts, so further contacts during the fuse or the explosion don't restart
    /// it. Activate clears it for reuse.
    /// </summary>
    private bool _inExplosion;

    /// <summary>
    /// Name of the last animation requested through PlayAnim, used to skip a request for the
    /// animation already playing.
    /// </summary>
    private string _myAnim;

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
    
    public ReusableObjectType Type { get { return ReusableObjectType.TNTPlatform; } }
    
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
        return new BasicMemento(name, transform.position, transform.rotation.eulerAngles, ReusableObjectType.TNTPlatform);
    }

    public void Activate()
    {
        if (_sprite == null)
        {
            _sprite = GetComponent<PackedSprite>();
            // The callback is registered only on first activation, alongside the sprite lookup, so
            // reuse doesn't register it again.
            _sprite.SetAnimCompleteDelegate(AnimComplete);
        }

        gameObject.active = true;
        IsActive = true;

        PlayAnim("idle");

        _playerInside = false;
        _bossX3Inside = false;
        _inExplosion = false;
    }

    public void Deactivate()
    {
        this.transform.position = new Vector3(0f, 0f, -200f);
        IsActive = false;

        if (GameManager.ReusableObjectsFactory != null)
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
            _playerInside = true;

            if (_inExplosion)
                return;

            if (GameManager.FX_TNT_Timer != null)
                GameManager.FX_TNT_Timer.PlayFX();

            PlayAnim("active");

            _inExplosion = true;
        }
        else if (tagName == "BossX3")
        {
            _bossX3Inside = true;

            if (_inExplosion)
                return;

            if (GameManager.FX_TNT_Timer != null)
                GameManager.FX_TNT_Timer.PlayFX();

            PlayAnim("active");

            _inExplosion = true;
        }
    }

    public void OnCollisionExit(Collision collision)
    {
        string tagName = collision.gameObject.tag;

        if (tagName == "Player")
        {
            // Clearing the flag on exit means that leaving before the fuse ends avoids the blast,
            // although the fuse keeps running.
            _playerInside = false;
        }
        else if (tagName == "BossX3")
        {
            _bossX3Inside = false;
        }
    }

    #endregion
    
    #region Private methods

    private void AnimComplete(SpriteBase sprite)
    {
        // A finished "active" fuse triggers the explosion, and a finished "explode" retires the
        // platform.
        if (_sprite.GetCurAnim().name == "active")
        {
            ExplodeNow();
        }
        else if (_sprite.GetCurAnim().name == "explode")
        {
            Deactivate();
        }
    }

    private void PlayAnim(string anim)
    {
        if (_myAnim != anim)
        {
            _myAnim = anim;
            _sprite.PlayAnim(_myAnim);
        }    
    }

    public void ExplodeNow()
    {
        if (GameManager.FX_TNT_Timer != null && GameManager.FX_TNT_Timer.IsPlaying)
            GameManager.FX_TNT_Timer.StopFX();

        PlayAnim("explode");

        if (GameManager.FX_TNT_Explosion != null)
            GameManager.FX_TNT_Explosion.PlayFX();

        // The player takes precedence: if both are touching, only the player is killed and the
        // boss takes no damage.
        if (_playerInside)
            GameObject.Find("Player").GetComponent<Player>().Die(Player.ActionState.DieByTNT);
        else if (_bossX3Inside)
        {
            try
            {
                if (GameObject.Find("BossX3") != null)
                    GameObject.Find("BossX3").GetComponent<BossX3>().Damage();
            }
            catch (Exception e) { Debug.Log(e.ToString()); }
        }
            
    }

    #endregion

}
