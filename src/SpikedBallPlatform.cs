/*
 * Pooled hazard that animates and drives a shared shock-area sound according to the player's
 * distance. Activate starts GameManager.FX_ShockArea, unhides the sprite and plays "active"; each
 * active frame Update measures the distance to the "Player" object, stops the animation beyond 30
 * units and restarts it inside 25, and sets the effect's volume from the distance while within 30.
 * Deactivate stops both the animation and the effect.
 */
using FrozenFramework.Patterns;
using FrozenFramework.ReusableObject;
using UnityEngine;

public class SpikedBallPlatform : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    PackedSprite _sprite;
    Transform _player;

    /// <summary>
    /// True while "active" is playing, so Update calls StopAnim or PlayAnim only when the state
    /// changes.
    /// </summary>
    bool _onAnim;

    // Use this for initialization
    void Start()
    {
        if (Application.loadedLevelName != "gameplay")
            Activate();
    }


    // Update is called once per frame
    void Update()
    {
        if (IsActive)
        {
            if (_player == null)
            {
                GameObject playerObject = GameObject.Find("Player");
                // If the player does not exist yet, the frame is skipped and the lookup is tried
                // again next frame.
                if (playerObject == null)
                    return;
                _player = playerObject.transform;
            }

            float distance = Vector3.Distance(transform.position, _player.position);
            // The gap between 30 and 25 keeps the animation from toggling every frame near the
            // edge: at 27 units it keeps whatever state it had.
            if (_onAnim && distance > 30.0f)
            {
                _sprite.StopAnim();
                _onAnim = false;
            }
            if (!_onAnim && distance < 25.0f)
            {
                _sprite.PlayAnim("active");
                _onAnim = true;
            }

            // Testify FX
            if (distance < 30.0f && GameManager.FX_ShockArea != null)
                GameManager.FX_ShockArea.UpdateVolume(distance);
        }
    }

    public void Activate()
    {
        if (_sprite == null)
            _sprite = GetComponent<PackedSprite>();
        gameObject.active = true;
        IsActive = true;

        // Play FX
        if (GameManager.FX_ShockArea != null)
            GameManager.FX_ShockArea.PlayFX();

        _sprite.Hide(false);

        // Initial Sprite
        _sprite.PlayAnim("active");
        _onAnim = true;
    }

    public void Deactivate()
    {
        transform.position = new Vector3(0.0f, 0.0f, -200.0f);
        IsActive = false;
        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.active = false;
        _onAnim = false;
        _sprite.StopAnim();

        // Stop FX
        if (GameManager.FX_ShockArea != null)
            GameManager.FX_ShockArea.StopFX();
    }


    public ReusableObjectType Type
    {
        get { return ReusableObjectType.SpikedBallPlatform; }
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
}
