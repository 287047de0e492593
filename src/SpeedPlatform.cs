/*
 * Pooled platform that mirrors itself horizontally to match the player's facing, taking gravity
 * and its own Z rotation into account. Each active frame Update finds the "Player" object once,
 * rounds the rotation to quarter turns and, when gravity, the player's Direction.x or that quarter
 * turn has changed since the last frame, stores the new values and calls UpdateAnim. UpdateAnim
 * sets the X scale to Direction.x or its negation: for Down or Up gravity only at 0 and 180
 * degrees, for Left or Right only at 90 and 270 degrees; other combinations leave the scale
 * untouched. The sprite itself only switches between "idle" and "active" on player contact.
 */
using System;
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using UnityEngine;

public class SpeedPlatform : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    DirectionType _tempGravityDirection;
    PackedSprite _sprite;
    /// <summary>
    /// Cached Player component, found by the object name "Player" on the first active Update.
    /// </summary>
    Player _player;

    /// <summary>
    /// Last player Direction.x and quarter-turn angle applied; together with gravity they form the
    /// state Update compares to avoid rescaling every frame.
    /// </summary>
    float _direction;
    int _angle;

    // Use this for initialization
    void Start()
    {
        if (Application.loadedLevelName != "gameplay")
            Activate();
    }

    // Update is called once per frame
    void Update()
    {
        // Reset Sprite Direction based on gravity
        if (IsActive)
        {
            if (_player == null)
                _player = GameObject.Find("Player").GetComponent<Player>();

            // Same rounding as JumpPlatform: Z = 180 gives 2, and Z = 359 rounds to 4 and wraps to
            // 0.
            int angle = Convert.ToInt32(transform.eulerAngles.z / 90.0f) % 4;

            if (_tempGravityDirection != GameManager.GravityDirection || _direction != _player.Direction.x || _angle != angle)
            {
                _tempGravityDirection = GameManager.GravityDirection;
                _direction = _player.Direction.x;
                _angle = angle;
                UpdateAnim();
            }
        }
    }


    void UpdateAnim()
    {
        switch (_tempGravityDirection)
        {
            case DirectionType.Down:
                // Example: with player Direction.x = 1, angle 0 gives scale (1, 1, 1) and angle 2
                // gives (-1, 1, 1); Y and Z scale are reset to 1 whenever X is set.
                switch (_angle)
                {
                    case 0:
                        transform.localScale = new Vector3(_direction, 1.0f, 1.0f);
                        break;
                    case 1:
                        // Nada
                        break;
                    case 2:
                        transform.localScale = new Vector3(-_direction, 1.0f, 1.0f);
                        break;
                    case 3:
                        // Nada
                        break;
                }
                break;

            case DirectionType.Up:
                switch (_angle)
                {
                    case 0:
                        transform.localScale = new Vector3(_direction, 1.0f, 1.0f);
                        break;
                    case 1:
                        // Nada
                        break;
                    case 2:
                        transform.localScale = new Vector3(-_direction, 1.0f, 1.0f);
                        break;
                    case 3:
                        // Nada
                        break;
                }
                break;

            case DirectionType.Left:
                switch (_angle)
                {
                    case 0:
                        // Nada
                        break;
                    case 1:
                        transform.localScale = new Vector3(_direction, 1.0f, 1.0f);
                        break;
                    case 2:
                        // Nada
                        break;
                    case 3:
                        transform.localScale = new Vector3(-_direction, 1.0f, 1.0f);
                        break;
                }
                break;

            case DirectionType.Right:
                switch (_angle)
                {
                    case 0:
                        // Nada
                        break;
                    case 1:
                        transform.localScale = new Vector3(_direction, 1.0f, 1.0f);
                        break;
                    case 2:
                        // Nada
                        break;
                    case 3:
                        transform.localScale = new Vector3(-_direction, 1.0f, 1.0f);
                        break;
                }
                break;
        }
    }


    public void Activate()
    {
        if (_sprite == null)
            _sprite = GetComponent<PackedSprite>();
        gameObject.active = true;
        IsActive = true;

        // Initial Sprite
        _sprite.PlayAnim("idle");
    }

    public void Deactivate()
    {
        transform.position = new Vector3(0.0f, 0.0f, -200.0f);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.active = false;
    }


    public ReusableObjectType Type
    {
        get { return ReusableObjectType.SpeedPlatform; }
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
