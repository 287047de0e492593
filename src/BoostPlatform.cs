/*
 * A pooled platform that saves and restores its placement through BasicMemento and mirrors its
 * sprite horizontally to follow the player's facing. While the platform is active, Update compares
 * gravity direction, player direction and the platform's quarter turn with the values from the
 * last change, and calls UpdateAnim only when one of them differs. Activate caches the
 * PackedSprite that the collision handlers use to switch between the idle and active animations,
 * so it must run before any collision. Deactivate parks the object and hands it back to
 * GameManager.ReusableObjectsFactory.
 */
using System;
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using UnityEngine;

public class BoostPlatform : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{	
    private PackedSprite _sprite;
    /// <summary>
    /// These hold the gravity direction, player direction x and angle last passed to UpdateAnim,
    /// and Update compares against them to skip frames where nothing changed.
    /// </summary>
    private DirectionType _tempGravityDirection;
    private Player _player;
    private float _direction;
       
    //1 = 90, 2 = 180, 3 = 270
    private int _angle;

    /// <summary>
    /// Outside the gameplay scene the platform activates itself; in gameplay it stays inactive
    /// until Activate is called.
    /// </summary>
    void Start()
    {
        if (Application.loadedLevelName != "gameplay") Activate();
    }

    void Update () 
    {
        if (IsActive)
        {
            // Rounds the z rotation to the nearest quarter turn: 92 degrees gives 92 / 90 = 1.02,
            // so 1, while 359 gives 3.99, which rounds to 4, and % 4 maps it back to 0.
            int angle = Convert.ToInt32(transform.eulerAngles.z / 90) % 4;

            // The Player object is looked up by name every frame until one is found, and then it
            // is cached.
            if (_player == null) _player = GameObject.Find("Player").GetComponent<Player>();

            if (_tempGravityDirection != GameManager.GravityDirection || _direction != _player.Direction.x || _angle != angle)
            {
                _tempGravityDirection = GameManager.GravityDirection;
                _direction = _player.Direction.x;
                _angle = angle;
                UpdateAnim();
            }
               
        }
    }

    /// <summary>
    /// With gravity Down or Up, angle 0 sets the x scale to the player's direction and angle 2 sets
    /// it to the negation; with Left or Right, angles 1 and 3 do the same. Other angles leave the
    /// scale as it was. Example: gravity Down, angle 2 and direction 1 give scale (-1, 1, 1).
    /// </summary>
    private void UpdateAnim()
    {
        switch (_tempGravityDirection)
        {
            case DirectionType.Down:
                switch (_angle)
                {
                    case 0:
                        transform.localScale = new Vector3(_direction, 1, 1);
                        break;
                    case 1:
                        break;
                    case 2:
                        transform.localScale = new Vector3(-_direction, 1, 1);
                        break;
                    case 3:
                        break;
                }                   
                break;
            case DirectionType.Up:
                switch (_angle)
                {
                    case 0:
                        transform.localScale = new Vector3(_direction, 1, 1);
                        break;
                    case 1:
                        break;
                    case 2:
                        transform.localScale = new Vector3(-_direction, 1, 1);
                        break;
                    case 3:
                        break;
                }
                break;
            case DirectionType.Left:
                switch (_angle)
                {
                    case 0:
                        break;
                    case 1:
                        transform.localScale = new Vector3(_direction, 1, 1);
                        break;
                    case 2:
                        break;
                    case 3:
                        transform.localScale = new Vector3(-_direction, 1, 1);
                        break;
                }
                break;
            case DirectionType.Right:
                switch (_angle)
                {
                    case 0:
                        break;
                    case 1:
                        transform.localScale = new Vector3(_direction, 1, 1);
                        break;
                    case 2:
                        break;
                    case 3:
                        transform.localScale = new Vector3(-_direction, 1, 1);
                        break;
                }
                break;
        }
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

    /// <summary>
    /// Moves the object out of view at z -200 and clears IsActive before returning it to the
    /// factory, then hides it.
    /// </summary>
    public void Deactivate()
    {
        transform.position = new Vector3(0, 0, -200);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.active = false;
    }

    public ReusableObjectType Type
    {
        get { return ReusableObjectType.BoostPlatform; }
    }

    public bool IsActive
    {
        get;
        private set;
    }

    #endregion

    #region IOriginator Members

    /// <summary>
    /// Throws InvalidCastException for a memento that is not a BasicMemento; Type is fixed for this
    /// class and is not restored.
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
        return new BasicMemento(name, transform.position, transform.rotation.eulerAngles, Type);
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
