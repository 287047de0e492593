/*
 * Pooled platform whose idle sprite points one of four ways, chosen from the current global
 * gravity direction together with the platform's own Z rotation in quarter turns. Update polls
 * GameManager.GravityDirection and redraws only when it changes, and Activate redraws once with
 * the last remembered direction. While an object tagged "Player" touches it, the current animation
 * is swapped for the version without the "idle_" prefix, and the prefix is added back when contact
 * ends.
 */
using System;
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using UnityEngine;

public class JumpPlatform : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    /// <summary>
    /// Last gravity direction drawn; Update compares against it so UpdateAnim runs only on a
    /// change.
    /// </summary>
    DirectionType _tempGravityDirection;
    PackedSprite _sprite;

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
        if (IsActive && _tempGravityDirection != GameManager.GravityDirection)
        {
            // Stored before UpdateAnim because UpdateAnim reads this field rather than taking a
            // parameter.
            _tempGravityDirection = GameManager.GravityDirection;
            UpdateAnim();
        }
    }


    void UpdateAnim()
    {
        // Rounds the Z angle to the nearest quarter turn: 90 gives 1, 270 gives 3, and 359 gives
        // 3.99, rounded to 4, which % 4 turns into 0.
        int angle = Convert.ToInt32(transform.eulerAngles.z / 90.0f) % 4;

        // Each gravity direction maps the four quarter turns onto the four idle animations; for
        // example, gravity Down with a 90-degree platform plays "idle_right", and gravity Up with
        // the same angle plays "idle_left".
        switch (_tempGravityDirection)
        {
            case DirectionType.Down:
                switch (angle)
                {
                    case 0:
                        _sprite.PlayAnim("idle_up");
                        break;
                    case 1:
                        _sprite.PlayAnim("idle_right");
                        break;
                    case 2:
                        _sprite.PlayAnim("idle_down");
                        break;
                    case 3:
                        _sprite.PlayAnim("idle_left");
                        break;
                }
                break;

            case DirectionType.Up:
                switch (angle)
                {
                    case 0:
                        _sprite.PlayAnim("idle_down");
                        break;
                    case 1:
                        _sprite.PlayAnim("idle_left");
                        break;
                    case 2:
                        _sprite.PlayAnim("idle_up");
                        break;
                    case 3:
                        _sprite.PlayAnim("idle_right");
                        break;
                }
                break;

            case DirectionType.Left:
                switch (angle)
                {
                    case 0:
                        _sprite.PlayAnim("idle_right");
                        break;
                    case 1:
                        _sprite.PlayAnim("idle_down");
                        break;
                    case 2:
                        _sprite.PlayAnim("idle_left");
                        break;
                    case 3:
                        _sprite.PlayAnim("idle_up");
                        break;
                }
                break;

            case DirectionType.Right:
                switch (angle)
                {
                    case 0:
                        _sprite.PlayAnim("idle_left");
                        break;
                    case 1:
                        _sprite.PlayAnim("idle_up");
                        break;
                    case 2:
                        _sprite.PlayAnim("idle_right");
                        break;
                    case 3:
                        _sprite.PlayAnim("idle_down");
                        break;
                }
                break;
        }
    }


    public void Activate()
    {
        gameObject.active = true;
        IsActive = true;

        if (_sprite == null)
            _sprite = GetComponent<PackedSprite>();

        // Uses whatever direction _tempGravityDirection already holds; Update redraws on the next
        // frame if the current gravity differs.
        UpdateAnim();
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
        get { return ReusableObjectType.JumpPlatform; }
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

        if (tag == "Player" && _sprite != null && _sprite.GetCurAnim() != null)
            _sprite.PlayAnim(_sprite.GetCurAnim().name.Replace("idle_", string.Empty));
    }

    public void OnCollisionExit(Collision collision)
    {
        string tag = collision.gameObject.tag;

        if (tag == "Player" && _sprite.GetCurAnim() != null)
        {
            string animName = _sprite.GetCurAnim().name;
			// Restores the prefix only when it is missing: "up" becomes "idle_up", while a name
			// already containing "idle" is played as is.
			animName = animName.Contains("idle") ? animName : "idle_" + animName;
			_sprite.PlayAnim(animName);
        }
    }
}
