/*
 * Drives a Unity character that runs by itself along one axis while a custom gravity vector of
 * magnitude 26 pulls it along the other axis. Collision callbacks read the tag of each platform
 * touched and store it as a pending PlatformType, and the eyes sprite is tinted to match. While
 * the mouse button is held, FixedUpdate applies that pending effect: a jump, a speed change, a
 * direction or gravity flip, a teleport, a trap or trigger, a hold or a wall walk. FixedUpdate
 * also keeps a minimum speed, turns back at walls, wraps around corners, and runs the death,
 * boss-victory and hedgehog-walk states. Death and win animations chain through AnimComplete into
 * Die or the next level. Activate must run first, because it caches the sprites and sets IsActive.
 * The object is pooled through the reusable-object factory and saves and restores its position and
 * name as a memento.
 */
using System;
using UnityEngine;
using FrozenFramework.ReusableObject;
using FrozenFramework.Patterns;

public class Player : MonoBehaviour, IReusableObject<ReusableObjectType>, IOriginator
{
    public GameObject _shadowPrefab;

    /// <summary>
    /// Body sprite. It is cached on the first Activate, together with the eyes, super-eyes and
    /// shield sprites. Until then PlayAnim and ChangeColor cannot be used.
    /// </summary>
    private PackedSprite _sprite;
    private PackedSprite _eyesSprite;
    private PackedSprite _superEyesSprite;
    private PackedSprite _shieldSprite;
    /// <summary>
    /// Seconds of shield left. ActivateShield adds to it and ShieldUpdate counts it down. A
    /// negative value means the shield has run out and the power-down animation is still due.
    /// </summary>
    private float _shieldTime;
    /// <summary>
    /// Seconds during which FixedUpdate stops after adjusting speed, so it skips the tap cooldown,
    /// the platform effects and the death check. Touching a Jump platform sets it to 0.05 and a
    /// DoubleJump sets it to 0.15.
    /// </summary>
    private float _wait = 0;
    /// <summary>
    /// Set after a teleport, so the collision with the Teleport-tagged platform at the destination
    /// is ignored once instead of teleporting again. Any later tagged, non-Neutral contact clears
    /// it.
    /// </summary>
    private bool _cancelNextTeleport = false;
    /// <summary>
    /// Armed by a WallWalk platform. While it is set, FixedUpdate turns gravity by 90 degrees,
    /// either when the player falls off an edge faster than 5 or when a wall stops it. The first of
    /// these rotations disarms it, and so does landing on anything not tagged WallWalk.
    /// </summary>
    private bool _doWallWalk = false;
    /// <summary>
    /// True while the button is held on a Wait platform. The run-axis velocity is then forced to 0,
    /// and the stop is not taken as hitting a wall.
    /// </summary>
    private bool _waitTouchDown = false;
    /// <summary>
    /// Set when the button is released off a Wait platform. It suppresses the wall-reversal check
    /// until the run-axis speed exceeds 0.06 again, so the standing start is not read as a wall.
    /// </summary>
    private bool _waitSpeed = false;
    /// <summary>
    /// True between entering and leaving contact with a Piston or PistonSafe collider. While it is
    /// set, being stopped does not reverse direction.
    /// </summary>
    private bool _onPistonSafe = false;
    /// <summary>
    /// Cooldown in seconds between platform effects. Each non-Normal effect sets it to 0.15, and
    /// every FixedUpdate that gets past the _wait check lowers it, so it can go negative.
    /// </summary>
    private float _touchWait = 0;
    /// <summary>
    /// Name of the last animation requested. PlayAnim does nothing when asked for the same name, so
    /// clearing this to empty forces the next PlayAnim to restart the animation.
    /// </summary>
    private string _myAnim = string.Empty;

    /// <summary>
    /// Set by Activate and RestoreCheckpoint. The next FixedUpdate calls GameManager.LockAll(0.7f)
    /// once and then clears the flag.
    /// </summary>
    private bool _lockAllNextUpdate = false;
    /// <summary>
    /// Velocity to apply on the first FixedUpdate that is not locked. Vector3.zero means nothing is
    /// pending, so a restored velocity of exactly zero is never applied.
    /// </summary>
    private Vector3 _rigidbodyVelocityOnUpdate;

    /// <summary>
    /// True from a mouse press until its release. Update only accepts the press when there is no
    /// HUD or the HUD reports a game touch.
    /// </summary>
    private bool _usePower = false;
    /// <summary>
    /// Lets a Speed platform touched within the 0.15 s cooldown of a previous Speed use fire at
    /// once. The next effect that fires on any other platform type clears it.
    /// </summary>
    private bool _isSpeedSequence = false;
    /// <summary>
    /// Same as _isSpeedSequence, but for consecutive Jump platforms.
    /// </summary>
    private bool _isJumpSequence = false;

    /// <summary>
    /// FixedUpdate handles every value except NotDie inside its state switch and returns early. So
    /// normal running, the platform effects and CheckDie only ever run in NotDie.
    /// </summary>
    public enum ActionState
    {
        NotDie,
        ShockPlatform,
        DieByFall,
        DieByX1Shock,
        Win,
        Smash,
        DieByTNT,
        DieByX2Horn,
        DieByX2Saw,
        ReachHedgehog,
        DieByCircularSaw,
        BossVictory,
        DieByX3Beam,
        DieByX3Missile
    }

    #region Autoproperties

    /// <summary>
    /// Effect waiting for the next tap, parsed from the tag of the last platform touched. Most
    /// effects reset it to Normal once used. Wait stays set and keeps firing, and DoubleJump leaves
    /// a Jump pending.
    /// </summary>
    private PlatformType PlatformType
    {
        get;
        set;
    }

    /// <summary>
    /// Last object collided with, Neutral ones included. A repeat contact with this same object is
    /// ignored, unless its tag is Jump, DoubleJump or Wait.
    /// </summary>
    public GameObject LastPlatform
    {
        get;
        private set;
    }

    /// <summary>
    /// Last non-Neutral object whose contact was accepted. The Trap, BridgeTrigger, DoorTrigger,
    /// TNT and Teleport effects get their component from it.
    /// </summary>
    public GameObject LastActivePlatform
    {
        get;
        private set;
    }

    /// <summary>
    /// The sign of x is the running direction along the run axis. The sign of y is the gravity sign
    /// along the gravity axis, and gravity is always Direction.y * 26 on that axis. Example:
    /// (1,-1,0) runs toward +x under gravity (0,-26,0).
    /// </summary>
    public Vector3 Direction
    {
        get;
        private set;
    }

    /// <summary>
    /// Always 26 long along one axis, and copied into the global Physics.gravity every time it
    /// changes.
    /// </summary>
    public Vector3 Gravity
    {
        get;
        private set;
    }

    /// <summary>
    /// Left and Right mean running along x with gravity along y. Up and Down mean running along y
    /// with gravity along x. dir01 in FixedUpdate is built from this.
    /// </summary>
    public DirectionType DirectionType
    {
        get;
        private set;
    }

    public Player.ActionState MyActionState
    {
        get;
        private set;
    }

    #endregion

    /// <summary>
    /// Physics.gravity is global, so the default (0,-26,0) is set here. Outside the scene named
    /// "gameplay" the player activates itself. Inside it, IsActive stays false and both update
    /// loops return early until Activate is called.
    /// </summary>
    private void Start()
    {
        Physics.gravity = new Vector3(Physics.gravity.x, -Mathf.Abs(Physics.gravity.y), Physics.gravity.z);

        rigidbody.velocity = new Vector3(0.01f, 0, 0);
        Direction = new Vector3(1, -1, 0);
        Gravity = new Vector3(0, -26, 0);
        Physics.gravity = Gravity;

        if (Application.loadedLevelName != "gameplay")
        {
            Activate();
        }
    }

    /// <summary>
    /// Chains animations when one finishes. "bate" goes back to "walk", and "shock" goes on to
    /// "explode". "explode" and "smash" end in Die(). "cut" unlocks the Vortex and plays "win", and
    /// "win" plays "winAfter" and advances the level. So every shock or explode death reaches Die()
    /// through this method.
    /// </summary>
    private void AnimComplete(SpriteBase sprite)
    {
        string curAnim = _sprite.GetCurAnim().name;

        if (curAnim == "bate")
        {
            PlayAnim("walk");
        }
        else if (curAnim == "shock")
        {
            PlayAnim("explode");
        }
        else if (curAnim == "explode" || curAnim == "smash")
        {
            Die();
        }
        else if (curAnim == "cut")
        {
            GameObject.Find("Vortex").GetComponent<Vortex>().Unlock();
            PlayAnim("win");
        }
        else if (curAnim == "win")
        {
            PlayAnim("winAfter");
            GameManager.NextLevel();
        }
    }

    /// <summary>
    /// Recomputed on every FixedUpdate from the level number and package, or from the scene name.
    /// When true, being stopped never reverses or turns the player.
    /// </summary>
    private bool _isX3 = false;

    /// <summary>
    /// Set when the button is released off a Wait platform. The next FixedUpdate applies the
    /// impulse once.
    /// </summary>
    private bool _addForce = false;

    void FixedUpdate()
    {
        if (!IsActive)
        {
            return;
        }

        // Both conditions are checked on each physics step, so a level change takes effect without
        // reactivation.
        _isX3 = (GameManager.HaveInstance && GameManager.LevelManager.LevelStatistic.Number == 30 && GameManager.LevelManager.LevelStatistic.Package == 2) || Application.loadedLevelName == "02_30";

        // The lock is requested here rather than in Activate or RestoreCheckpoint, so it starts on
        // the first physics step after those calls.
        if (_lockAllNextUpdate)
        {
            _lockAllNextUpdate = false;
            GameManager.LockAll(0.7f);
        }

        // While locked, only the camera, the wall background and the parallax update. The deferred
        // velocity stays pending and is applied below once the lock ends.
        if (GameManager.HaveInstance && GameManager.IsLocked)
        {
            EndOfFixedUpdate();
            return;
        }

        // Applying it after the lock means a restored or starting velocity is not used up while
        // the game is frozen.
        if (_rigidbodyVelocityOnUpdate != Vector3.zero)
        {
            rigidbody.velocity = _rigidbodyVelocityOnUpdate;
            _rigidbodyVelocityOnUpdate = Vector3.zero;
        }

        if (_addForce)
        {
            _addForce = false;
            // Impulse of 100 against gravity. Example: Gravity (0,-26,0) normalizes to (0,-1,0),
            // so the force is (0,100,0).
            rigidbody.AddForce(-Gravity.normalized * 100, ForceMode.Impulse);
        }

        // Runs before the state switch, so the shield keeps counting down in every state.
        ShieldUpdate();

        float deltaTime = Time.deltaTime;

        // The death states freeze the body and return without EndOfFixedUpdate, so the camera
        // stops following. Win keeps its velocity and also returns.
        switch (MyActionState)
        {
            case ActionState.DieByFall:
                rigidbody.velocity = Vector3.zero;
                return;
            case ActionState.ShockPlatform:
                rigidbody.velocity = Vector3.zero;
                return;
            case ActionState.DieByX1Shock:
                rigidbody.velocity = Vector3.zero;
                return;
            case ActionState.Win:
                return;
            case ActionState.Smash:
                rigidbody.velocity = Vector3.zero;
                return;
            case ActionState.DieByTNT:
                rigidbody.velocity = Vector3.zero;
                return;
            case ActionState.DieByX2Horn:
                rigidbody.velocity = Vector3.zero;
                return;
            case ActionState.DieByX2Saw:
                rigidbody.velocity = Vector3.zero;
                return;
            case ActionState.DieByX3Beam:
                rigidbody.velocity = Vector3.zero;
                return;
            case ActionState.DieByX3Missile:
                rigidbody.velocity = Vector3.zero;
                return;
            case ActionState.DieByCircularSaw:
                rigidbody.velocity = Vector3.zero;
                return;
            // Waits until speed along the gravity axis drops below 0.06, which means the player
            // has landed, and never switches on a pending TNT. Then it stops, silences the music,
            // and moves to Win while the camera keeps following.
            case ActionState.BossVictory:
                bool kickOff = false;
                if (PlatformType != global::PlatformType.TNT)
                {
                    if (DirectionType == DirectionType.Left || DirectionType == DirectionType.Right)
                    {
                        if (Mathf.Abs(rigidbody.velocity.y) < 0.06f)
                        {
                            kickOff = true;
                        }
                    }
                    else
                    {
                        if (Mathf.Abs(rigidbody.velocity.x) < 0.06f)
                        {
                            kickOff = true;
                        }
                    }
                }
                
                if (kickOff)
                {
                    rigidbody.velocity = Vector3.zero;

                    if (GameManager.MusicGamePlay != null)
                    {
                        GameManager.MusicGamePlay.Volume = 0;
                    }
                    if (GameManager.MusicBoss != null)
                    {
                        GameManager.MusicBoss.Stop();
                    }
                    if (GameManager.FX_LevelCleared != null)
                    {
                        GameManager.FX_LevelCleared.PlayFX();
                        
                    }

                    MyActionState = ActionState.Win;
                    PlayAnim("win");
                }

                UpdateCameraFollow();

                return;
            // Puts gravity back to the default downward setup if it differs, then moves the player
            // by transform toward the Vortex.
            case ActionState.ReachHedgehog:
                if (Gravity != new Vector3(0, -26, 0))
                {
                    Direction = new Vector3(1, -1, 0);
                    Gravity = new Vector3(0, -26, 0);
                    Physics.gravity = Gravity;
                    DirectionType = DirectionType.Right;

                    FixDirection();
                }

                Transform vortex = GameObject.Find("Vortex").transform;
                // Two targets 2 units to either side of the Vortex and 0.14 below it. The player
                // goes to the nearer one and faces the Vortex: on the left target the x scale is
                // +1.
                var left = vortex.position + new Vector3(-2, -0.14f, 0);
                var right = vortex.position + new Vector3(2, -0.14f, 0);

                float direction;

                if (Vector3.Distance(transform.position, left) < Vector3.Distance(transform.position, right))
                {
                    direction = 1;
                    if (transform.localScale.x != direction)
                        transform.localScale = new Vector3(direction, transform.localScale.y, transform.localScale.z);
                }
                else
                {
                    direction = -1;
                    if (transform.localScale.x != direction)
                        transform.localScale = new Vector3(direction, transform.localScale.y, transform.localScale.z);
                }

                rigidbody.velocity = Vector3.zero;
                // Gravity is switched off so the physics engine does not fight the transform
                // movement. Deactivate switches it back on.
                rigidbody.useGravity = false;

                var destination = direction < 0 ? right : left;

                // Moves 24 units per second. Example: a deltaTime of 0.02 gives 0.48 per step.
                // Once the target is within one step, the player snaps to it and Win runs.
                float distance = 24 * deltaTime;
                if (Vector3.Distance(transform.position, destination) <= distance)
                {
                    transform.position = destination;
                    Win();
                }
                else
                {
                    transform.position += (destination - transform.position).normalized * distance;
                }

                EndOfFixedUpdate();

                return;
        }

        // dir01 is the run-axis index (0 = x, 1 = y) and other01 is the gravity-axis index.
        // Example: Up gives dir01 = 1 and other01 = 0.
        int dir01;

        if (DirectionType == DirectionType.Left || DirectionType == DirectionType.Right)
        {
            dir01 = 0;
        }
        else
        {
            dir01 = 1;
        }

        int other01 = (dir01 + 1) % 2;

        // Speed along the gravity direction, positive when moving with gravity. Example: with
        // Gravity (0,-26,0) and velocity.y -25, vs = -25 * -1 = 25, which is over 20, so "fall"
        // plays.
        float vs = rigidbody.velocity[other01] * (Math.Sign(Gravity[other01]));

        if (vs > 20 && MyActionState == Player.ActionState.NotDie)
        {
            PlayAnim("fall");
        }

        // Above 12 on the run axis the "speed" animation plays. When the speed falls back, only
        // "speed" is replaced by "walk", so other animations are left alone.
        if (Mathf.Abs(rigidbody.velocity[dir01]) > 12 && MyActionState == Player.ActionState.NotDie)
        {
            PlayAnim("speed");
        }
        else if (_myAnim == "speed")
        {
            PlayAnim("walk");
        }

        // Snapshot taken before the power code below can set _waitTouchDown, so this step's speed
        // rules use the value from the step's start.
        bool touchDown = _waitTouchDown;

        if (_waitSpeed)
        {
            if (Mathf.Abs(rigidbody.velocity[dir01]) > 0.06f)
            {
                _waitSpeed = false;
            }
        }

        // Outer-corner wrap. If the player falls off an edge with more than 5 along gravity,
        // gravity turns to point back at the surface just left, and running continues along it.
        // Example: Right with Gravity (0,-26,0) and velocity.y -5.1 becomes Down, Direction
        // (-1,-1,0), Gravity (-26,0,0).
        if (_doWallWalk)
        {
            float minVel = 5;
            switch (this.DirectionType)
            {
                case DirectionType.Right:
                    if (Gravity.y < 0)
                    {
                        if (rigidbody.velocity.y < -minVel)
                        {
                            this.DirectionType = DirectionType.Down;

                            Direction = new Vector3(-1, -1, 0);
                            Gravity = new Vector3(Direction.y * 26, 0, 0);
                            Physics.gravity = Gravity;

                            _doWallWalk = false;

                            FixDirection();
                        }
                    }
                    else if (Gravity.y > 0)
                    {
                        if (rigidbody.velocity.y > minVel)
                        {
                            this.DirectionType = DirectionType.Up;

                            Direction = new Vector3(1, -1, 0);
                            Gravity = new Vector3(Direction.y * 26, 0, 0);
                            Physics.gravity = Gravity;

                            _doWallWalk = false;

                            FixDirection();
                        }
                    }
                    break;
                case DirectionType.Left:
                    if (Gravity.y > 0)
                    {
                        if (rigidbody.velocity.y > minVel)
                        {
                            this.DirectionType = DirectionType.Up;

                            Direction = new Vector3(1, 1, 0);
                            Gravity = new Vector3(Direction.y * 26, 0, 0);
                            Physics.gravity = Gravity;
                            _doWallWalk = false;

                            FixDirection();
                        }
                    }
                    else if (Gravity.y < 0)
                    {
                        if (rigidbody.velocity.y < -minVel)
                        {
                            this.DirectionType = DirectionType.Down;

                            Direction = new Vector3(-1, 1, 0);
                            Gravity = new Vector3(Direction.y * 26, 0, 0);
                            Physics.gravity = Gravity;
                            _doWallWalk = false;

                            FixDirection();
                        }
                    }
                    break;
                case DirectionType.Up:
                    if (Gravity.x > 0)
                    {
                        if (rigidbody.velocity.x > minVel)
                        {
                            this.DirectionType = DirectionType.Right;

                            Direction = new Vector3(1, -1, 0);
                            Gravity = new Vector3(0, Direction.y * 26, 0);
                            Physics.gravity = Gravity;

                            _doWallWalk = false;

                            FixDirection();
                        }
                    }
                    else if (Gravity.x < 0)
                    {
                        if (rigidbody.velocity.x < -minVel)
                        {
                            this.DirectionType = DirectionType.Left;

                            Direction = new Vector3(-1, -1, 0);
                            Gravity = new Vector3(0, Direction.y * 26, 0);
                            Physics.gravity = Gravity;

                            _doWallWalk = false;

                            FixDirection();
                        }
                    }
                    break;
                case DirectionType.Down:
                    if (Gravity.x < 0)
                    {
                        if (rigidbody.velocity.x < -minVel)
                        {
                            this.DirectionType = DirectionType.Left;

                            Direction = new Vector3(-1, 1, 0);
                            Gravity = new Vector3(0, Direction.y * 26, 0);
                            Physics.gravity = Gravity;

                            _doWallWalk = false;

                            FixDirection();
                        }
                    }
                    else if (Gravity.x > 0)
                    {
                        if (rigidbody.velocity.x > minVel)
                        {
                            this.DirectionType = DirectionType.Right;

                            Direction = new Vector3(1, 1, 0);
                            Gravity = new Vector3(0, Direction.y * 26, 0);
                            Physics.gravity = Gravity;

                            _doWallWalk = false;

                            FixDirection();
                        }
                    }
                    break;
            }
        }

        // A run-axis speed under 0.06 means a wall stopped the player. This is skipped while
        // holding on Wait, while waiting to speed up again, on pistons, or when _isX3 is true.
        if (Mathf.Abs(rigidbody.velocity[dir01]) < 0.6f / 10 && !touchDown && !_waitSpeed && !_onPistonSafe && !_isX3)
        {
            // Inner-corner turn. Gravity now points into the wall that stopped the player.
            // Example: Right becomes Up with Gravity (26,0,0), so the player climbs the wall ahead
            // along +y.
            if (_doWallWalk)
            {
                _doWallWalk = false;

                switch (this.DirectionType)
                {
                    case DirectionType.Right:
                        this.DirectionType = DirectionType.Up;

                        Direction = new Vector3(1, 1, 0);
                        Gravity = new Vector3(Direction.y * 26, 0, 0);
                        break;
                    case DirectionType.Left:
                        this.DirectionType = DirectionType.Down;

                        Direction = new Vector3(-1, -1, 0);
                        Gravity = new Vector3(Direction.y * 26, 0, 0);
                        break;
                    case DirectionType.Up:
                        this.DirectionType = DirectionType.Left;

                        Direction = new Vector3(-1, 1, 0);
                        Gravity = new Vector3(0, Direction.y * 26, 0);
                        break;
                    case DirectionType.Down:
                        this.DirectionType = DirectionType.Right;

                        Direction = new Vector3(1, -1, 0);
                        Gravity = new Vector3(0, Direction.y * 26, 0);
                        break;
                }

                Physics.gravity = Gravity;
            }
            else
            {
                // Plain wall hit: the running direction reverses, and Direction.x is negated below
                // to match, with the bounce animation and sound.
                switch (this.DirectionType)
                {
                    case DirectionType.Right:
                        this.DirectionType = DirectionType.Left;

                        break;
                    case DirectionType.Left:
                        this.DirectionType = DirectionType.Right;

                        break;
                    case DirectionType.Up:
                        this.DirectionType = DirectionType.Down;

                        break;
                    case DirectionType.Down:
                        this.DirectionType = DirectionType.Up;

                        break;
                }

                PlayAnim("bate");

                if (GameManager.FX_Toin != null)
                {
                    GameManager.FX_Toin.PlayFX();
                }

                Direction = new Vector3(-Direction.x, Direction.y, Direction.z);
            }

            FixDirection();
        }

        // Keeps a minimum run speed of 6 in the running direction. Slower speeds snap to 6 unless
        // the player is holding on Wait. Faster speeds decay by 0.005*dt/0.002 = 2.5*dt per step,
        // so a deltaTime of 0.02 takes 0.05 off each step. Exactly 6 is left as it is.
        float velocity = rigidbody.velocity[dir01];

        if (Direction.x > 0)
        {
            if (velocity > 6)
            {
                velocity -= 0.005f * deltaTime / 0.002f;
            }
            else if (velocity < 6 && !touchDown)
            {
                velocity = 6;
            }
        }
        else
        {
            if (velocity < -6)
            {
                velocity += 0.005f * deltaTime / 0.002f;
            }
            else if (velocity > -6 && !touchDown)
            {
                velocity = -6;
            }
        }

        if (_waitTouchDown)
        {
            velocity = 0;
        }

        // Only the run-axis component is written, so the velocity along gravity is kept, and z is
        // zeroed to keep the body in the plane.
        if (DirectionType == DirectionType.Left || DirectionType == DirectionType.Right)
        {
            rigidbody.velocity = new Vector3(velocity, rigidbody.velocity.y, 0);
        }
        else
        {
            rigidbody.velocity = new Vector3(rigidbody.velocity.x, velocity, 0);
        }

        // During _wait nothing below runs, including the cooldown countdown, so a DoubleJump's
        // follow-up Jump waits out _wait and then the 0.15 cooldown.
        if (_wait > 0)
        {
            _wait -= deltaTime;
            EndOfFixedUpdate();
            return;
        }

        _touchWait -= deltaTime;

        // Fires on every physics step while the button is held and the cooldown allows it. The
        // effects reset PlatformType, so most fire once per contact. A Normal type does nothing
        // and does not start the cooldown.
        if (_usePower)
        {
            if (_touchWait <= 0 || // se pode usar
                (_isSpeedSequence && this.PlatformType == global::PlatformType.Speed) ||
                (_isJumpSequence && this.PlatformType == global::PlatformType.Jump))
            {
                if (MyActionState != ActionState.Win &&
                    MyActionState != ActionState.BossVictory)
                {
                    // Whenever an effect fires on another platform type, the sequence flags are
                    // cleared, so a sequence only lasts within the 0.15 s cooldown window.
                    if (this.PlatformType != PlatformType.Speed)
                    {
                        _isSpeedSequence = false;
                    }
                    if (this.PlatformType != PlatformType.Jump)
                    {
                        _isJumpSequence = false;
                    }
                    if (this.PlatformType != PlatformType.Normal)
                    {
                        _touchWait = 0.15f;
                    }
                    switch (this.PlatformType)
                    {
                        case global::PlatformType.Normal:
                            break;
                        // Sets the gravity-axis velocity to 17.4 against gravity. Example:
                        // Direction.y -1 gives +17.4 on y. For vertical running the same sign rule
                        // applies to x.
                        case global::PlatformType.Jump:
                            _isJumpSequence = true;
                            GameManager.Score.UsePlatform();
                            if (DirectionType == DirectionType.Left || DirectionType == DirectionType.Right)
                            {
                                rigidbody.velocity = new Vector3(rigidbody.velocity.x,
                                    -17.4f * Direction.y, 0);
                            }
                            else
                            {
                                rigidbody.velocity = new Vector3(-17.4f * Direction.y, 
                                    rigidbody.velocity.y, 0);
                            }
                            this.PlatformType = global::PlatformType.Normal;
                            PlayAnim("jump");
                            if (GameManager.FX_Jump != null)
                            {
                                GameManager.FX_Jump.PlayFX();
                            }
                            break;
                        // Jumps 1.05 times as hard, 18.27, and leaves a Jump pending. If the
                        // button is still held, that Jump fires after the wait and the cooldown.
                        // Otherwise it stays pending until used or until a later contact replaces
                        // it.
                        case global::PlatformType.DoubleJump:
                            GameManager.Score.UsePlatform();
                            if (DirectionType == DirectionType.Left || DirectionType == DirectionType.Right)
                            {
                                rigidbody.velocity = new Vector3(rigidbody.velocity.x, 
                                    -17.4f * Direction.y * 1.05f, 0);
                            }
                            else
                            {
                                rigidbody.velocity = new Vector3(-17.4f * Direction.y * 1.05f, 
                                    rigidbody.velocity.y, 0);
                            }
                            this.PlatformType = global::PlatformType.Jump;
                            _wait = 0.15f;
                            if (GameManager.FX_Jump != null)
                            {
                                GameManager.FX_Jump.PlayFX();
                            }
                            break;
                        // Adds 10 along the run axis in the running direction. The decay above
                        // then brings it back toward 6.
                        case global::PlatformType.Speed:
                            _isSpeedSequence = true;
                            GameManager.Score.UsePlatform();
                            if (DirectionType == DirectionType.Left || DirectionType == DirectionType.Right)
                            {
                                rigidbody.velocity = new Vector3(rigidbody.velocity.x + 10 * Direction.x, 
                                    rigidbody.velocity.y, 0);
                            }
                            else
                            {
                                rigidbody.velocity = new Vector3(rigidbody.velocity.x, 
                                    rigidbody.velocity.y + 10 * Direction.x, 0);
                            }
                            this.PlatformType = global::PlatformType.Normal;
                            if (GameManager.FX_Speed != null)
                            {
                                GameManager.FX_Speed.PlayFX();
                            }
                            break;
                        // Reverses the running direction and the run-axis velocity. For vertical
                        // running, Up pairs with Direction.x = 1 and Down with -1.
                        case global::PlatformType.DirectionSwitch:
                            GameManager.Score.UsePlatform();
                            switch (this.DirectionType)
                            {
                                case DirectionType.Right:
                                    this.DirectionType = DirectionType.Left;
                                    Direction = new Vector3(-1, Direction.y, Direction.z);
                                    rigidbody.velocity = new Vector3(-rigidbody.velocity.x, rigidbody.velocity.y, 0);
                                    break;
                                case DirectionType.Left:
                                    this.DirectionType = DirectionType.Right;
                                    Direction = new Vector3(1, Direction.y, Direction.z);
                                    rigidbody.velocity = new Vector3(-rigidbody.velocity.x, rigidbody.velocity.y, 0);
                                    break;
                                case DirectionType.Up:
                                    this.DirectionType = DirectionType.Down;
                                    Direction = new Vector3(-1, Direction.y, Direction.z);
                                    rigidbody.velocity = new Vector3(rigidbody.velocity.x, -rigidbody.velocity.y, 0);
                                    break;
                                case DirectionType.Down:
                                    this.DirectionType = DirectionType.Up;
                                    Direction = new Vector3(1, Direction.y, Direction.z);
                                    rigidbody.velocity = new Vector3(rigidbody.velocity.x, -rigidbody.velocity.y, 0);
                                    break;
                            }
                            FixDirection();
                            this.PlatformType = global::PlatformType.Normal;
                            if (GameManager.FX_Power != null)
                            {
                                GameManager.FX_Power.PlayFX();
                            }
                            break;
                        // Flips gravity on its current axis. Example: Gravity (0,-26,0) gives
                        // Direction.y 1 and Gravity (0,26,0). FixDirection then mirrors the
                        // sprite.
                        case global::PlatformType.GravitySwitch:
                            GameManager.Score.UsePlatform();
                            Direction = new Vector3(Direction.x, -Direction.y, Direction.z);
                            if (DirectionType == DirectionType.Left || DirectionType == DirectionType.Right)
                            {
                                Gravity = new Vector3(0, Direction.y * 26, 0);
                            }
                            else
                            {
                                Gravity = new Vector3(Direction.y * 26, 0, 0);
                            }
                            Physics.gravity = Gravity;
                            FixDirection();
                            this.PlatformType = global::PlatformType.Normal;
                            if (GameManager.FX_GravitySwitch != null)
                            {
                                GameManager.FX_GravitySwitch.PlayFX();
                            }
                            break;
                        // These effects act on the component of LastActivePlatform, so they need
                        // that object to carry the matching component.
                        case global::PlatformType.Trap:
                            GameManager.Score.UsePlatform();
                            var trap = LastActivePlatform.GetComponent<TrapPlatform>();
                            trap.Break();
                            this.PlatformType = global::PlatformType.Normal;
                            break;
                        case global::PlatformType.BridgeTrigger:
                            GameManager.Score.UsePlatform();
                            var bridge = LastActivePlatform.GetComponent<BridgeTriggerPlatform>();
                            bridge.ActivateTrigger();
                            this.PlatformType = global::PlatformType.Normal;
                            break;
                        case global::PlatformType.DoorTrigger:
                            GameManager.Score.UsePlatform();
                            var door = LastActivePlatform.GetComponent<DoorTriggerPlatform>();
                            door.ActivateTrigger();
                            this.PlatformType = global::PlatformType.Normal;
                            break;
                        // Drops the run-axis speed to the minimum of 6 in the running direction.
                        case global::PlatformType.Brake:
                            GameManager.Score.UsePlatform();
                            if (DirectionType == DirectionType.Left || DirectionType == DirectionType.Right)
                            {
                                rigidbody.velocity = new Vector3(6 * Direction.x,
                                    rigidbody.velocity.y, 0);
                            }
                            else
                            {
                                rigidbody.velocity = new Vector3(rigidbody.velocity.x, 
                                    6 * Direction.x, 0);
                            }
                            this.PlatformType = global::PlatformType.Normal;
                            break;
                        // The camera freeze is requested before the position jumps.
                        // _cancelNextTeleport stops the arrival contact from sending the player
                        // back.
                        case global::PlatformType.Teleport:
                            GameManager.CameraFollow.DoFreezeTranslate();

                            GameManager.Score.UsePlatform();

                            transform.position = LastActivePlatform.GetComponent<TeleportPlatform>().TeleportPosition(transform);
                            this.PlatformType = global::PlatformType.Normal;
                            _cancelNextTeleport = true;
                            if (GameManager.FX_Teleport != null)
                            {
                                GameManager.FX_Teleport.PlayFX();
                            }
                            break;
                        // PlatformType stays Wait, so this branch fires again after each cooldown
                        // and zeroes the velocity. Between firings, the _waitTouchDown check above
                        // holds the run-axis speed at zero. The hold ends on release in Update.
                        case global::PlatformType.Wait:
                            if (!_waitTouchDown)
                            {
                                _waitTouchDown = true;
                                GameManager.Score.UsePlatform();
                                PlayAnim("wait");
                                if (GameManager.FX_Wait != null)
                                {
                                    GameManager.FX_Wait.PlayFX();
                                }
                            }
                            rigidbody.velocity = new Vector3(0, 0, 0);
                            break;
                        case global::PlatformType.WallWalk:
                            GameManager.Score.UsePlatform();
                            _doWallWalk = true;
                            this.PlatformType = global::PlatformType.Normal;
                            if (GameManager.FX_WallWalk != null)
                            {
                                GameManager.FX_WallWalk.PlayFX();
                            }
                            break;
                        case global::PlatformType.TNT:
                            GameManager.Score.UsePlatform();
                            var tnt = LastActivePlatform.GetComponent<TNTPlatform>();
                            tnt.ExplodeNow();
                            this.PlatformType = global::PlatformType.Normal;
                            break;
                    }

                    // Re-tints the eyes for whatever is now pending, usually white for Normal.
                    ChangeColor();
                }
            }
        }

        // Only reached in NotDie and after any _wait has run out.
        CheckDie();

        EndOfFixedUpdate();

        return;
    }

    /// <summary>
    /// The camera, wall background and parallax are updated manually from the physics step, so they
    /// keep pace with the body. Without these calls they would not move.
    /// </summary>
    private void EndOfFixedUpdate()
    {
        UpdateCameraFollow();
        if (GameManager.WallBackgroundManager != null)
        {
            GameManager.WallBackgroundManager.ManualUpdate();
        }
        GameManager.UpdateParallaxGrops();
    }

    private void UpdateCameraFollow()
    {
        if (GameManager.CameraFollow != null)
        {
            GameManager.CameraFollow.ManualUpdate();
        }
    }

    /// <summary>
    /// Uses the global GameManager.GravityDirection and the level bounds, not this player's
    /// DirectionType. It only sets the state and plays "explode", and AnimComplete then calls
    /// Die().
    /// </summary>
    private void CheckDie()
    {
        switch (GameManager.GravityDirection)
        {
            case global::DirectionType.Down:
                if (transform.position.y < GameManager.LevelBottom)
                {
                    MyActionState = ActionState.DieByFall;
                    PlayAnim("explode");
                    GameManager.LogEvent(GameManager.LevelManager.Page,
                        "Statistic",
                        "Death",
                        "Fall",
                        1);
                }

                break;
            case global::DirectionType.Right:
                if (transform.position.x > GameManager.LevelRight)
                {
                    MyActionState = ActionState.DieByFall;
                    PlayAnim("explode");
                    GameManager.LogEvent(GameManager.LevelManager.Page,
                        "Statistic",
                        "Death",
                        "Fall",
                        1);
                }

                break;
            case global::DirectionType.Up:
                if (transform.position.y > GameManager.LevelTop)
                {
                    MyActionState = ActionState.DieByFall;
                    PlayAnim("explode");
                    GameManager.LogEvent(GameManager.LevelManager.Page,
                        "Statistic",
                        "Death",
                        "Fall",
                        1);
                }

                break;
            case global::DirectionType.Left:
                if (transform.position.x < GameManager.LevelLeft)
                {
                    MyActionState = ActionState.DieByFall;
                    PlayAnim("explode");
                    GameManager.LogEvent(GameManager.LevelManager.Page,
                        "Statistic",
                        "Death",
                        "Fall",
                        1);
                }

                break;
        }
    }

    /// <summary>
    /// Input is read here because button down and up events are per frame. FixedUpdate only sees
    /// the _usePower flag.
    /// </summary>
    void Update()
    {
        if (!IsActive)
        {
            return;
        }

        if (!_usePower && Input.GetMouseButtonDown(0))
        {
            if (GameManager.HUD == null || GameManager.HUD.IsGameTouch())
            {
                // Returning here means a press and release in the same frame leave _usePower set
                // until a later release.
                _usePower = true;
                return;
            }
        }

        // On release, a pending effect picked up while last standing on a Neutral object is
        // dropped. Leaving a Wait hold starts the impulse and the wait-speed latch.
        if (_usePower && Input.GetMouseButtonUp(0))
        {
            _usePower = false;

            if (LastPlatform != null && LastPlatform.gameObject.tag == PlatformType.Neutral.ToString())
            {
                this.PlatformType = global::PlatformType.Normal;
                ChangeColor();
            }

            if (LastActivePlatform != null && LastActivePlatform.gameObject.tag == PlatformType.Wait.ToString())
            {
                _waitSpeed = true;
                _addForce = true;
            }

            _waitTouchDown = false;
            if (_myAnim == "wait")
            {
                PlayAnim("walk");
            }
        }
    }


    /// <summary>
    /// Leaving a Wait platform without holding clears the pending Wait, so it cannot be used after
    /// walking off. The same happens when LastPlatform is a Neutral object.
    /// </summary>
    void OnCollisionExit(Collision collision)
    {
        string tag = collision.gameObject.tag;

        if (tag == "PistonSafe" || tag == "Piston")
        {
            _onPistonSafe = false;
        }
        else
        {
            switch (tag)
            {
                case "Untagged":
                    break;
                case "X1":
                    break;
                case "Wait":
                    if (LastPlatform == collision.gameObject || LastPlatform.tag == PlatformType.Neutral.ToString())
                    {
                        if (!_waitTouchDown)
                        {
                            this.PlatformType = global::PlatformType.Normal;
                            ChangeColor();
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The order of the checks matters. Landing ends "jump" and "fall", and a teleport arrival is
    /// ignored once. Neutral contacts only update LastPlatform. Piston and boss contacts return
    /// before the platform state changes.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (_myAnim == "jump" || _myAnim == "fall")
        {
            PlayAnim("walk");
        }

        string tag = collision.collider.tag;

        if (_cancelNextTeleport && tag == "Teleport")
        {
            _cancelNextTeleport = false;

            return;
        }

        // A Neutral contact drops a pending TNT but keeps other pending effects. It leaves
        // LastActivePlatform and wall walk untouched.
        if (tag == "Neutral")
        {
            if (this.PlatformType == global::PlatformType.TNT)
            {
                this.PlatformType = global::PlatformType.Normal;
                ChangeColor();
            }
            LastPlatform = collision.gameObject;

            return;
        }

        // Any accepted non-WallWalk contact, pistons included, disarms wall walk. Neutral contacts
        // return earlier and keep it armed.
        if (tag != "WallWalk")
        {
            _doWallWalk = false;
        }

        if (tag == "PistonSafe" || tag == "Piston")
        {
            _onPistonSafe = true;

            return;
        }

        if (tag == "X1" || tag == "BossX3" || tag == "BossX3Missile")
        {
            return;
        }

        // Repeated contact with the same object is ignored, except on Jump, DoubleJump and Wait,
        // which re-arm on every bounce.
        if (LastPlatform == collision.gameObject && tag != "Jump" && tag != "DoubleJump" && tag != "Wait")
        {
            return;
        }

        LastPlatform = collision.gameObject;
        LastActivePlatform = collision.gameObject;

        // Untagged contacts update both last-platform fields but keep the pending effect. Every
        // other tag that reaches this point must be a PlatformType name, or Enum.Parse throws
        // ArgumentException.
        if (tag != "Untagged")
        {
            _cancelNextTeleport = false;
            this.PlatformType = (PlatformType)Enum.Parse(typeof(PlatformType), tag);

            // A short _wait after landing on Jump delays the effect and the death check by 0.05 s.
            if (this.PlatformType == global::PlatformType.Jump)
            {
                _wait = 0.05f;
            }

            if (MyActionState == ActionState.NotDie)
            {
                // Spike contacts kill only from NotDie. They return before ChangeColor, and
                // AnimComplete carries "shock" on to "explode" and Die().
                if (this.PlatformType == global::PlatformType.Spikes || 
                    this.PlatformType == global::PlatformType.SpikedBall || 
                    this.PlatformType == global::PlatformType.SpikedBallSmall)
                {
                    MyActionState = ActionState.ShockPlatform;

                    PlayAnim("shock");

                    GameManager.LogEvent(GameManager.LevelManager.Page,
                        "Statistic",
                        "Death",
                        "ShockPlatform",
                        1);
                    return;
                }
            }

            ChangeColor();
        }
    }

    /// <summary>
    /// Only sets the state. FixedUpdate then walks the player to the Vortex and calls Win.
    /// </summary>
    public void ReachHedgehog()
    {
        MyActionState = ActionState.ReachHedgehog;
    }

    /// <summary>
    /// Disables the collider so nothing else hits the player. With a jail, "cut" plays, and
    /// AnimComplete unlocks the Vortex before "win". Without one, "win" plays and the Vortex is
    /// told at once.
    /// </summary>
    public void Win()
    {
        collider.enabled = false;

        if (GameManager.MusicGamePlay != null)
        {
            GameManager.MusicGamePlay.Volume = 0;
        }
        if (GameManager.FX_LevelCleared != null)
        {
            GameManager.FX_LevelCleared.PlayFX();
        }

        if (GameManager.LevelManager.HaveJail)
        {
            PlayAnim("cut");
        }
        else
        {
            PlayAnim("win");
            GameObject.Find("Vortex").GetComponent<Vortex>().NoJailVictory();
        }

        MyActionState = ActionState.Win;
    }

    /// <summary>
    /// Does nothing when the name matches _myAnim, so it is safe to call on every step. The body,
    /// super-eyes and eyes always play the same animation. The shock and explosion sounds only play
    /// when the animation changes.
    /// </summary>
    private void PlayAnim(string anim)
    {
        if (_myAnim != anim)
        {
            _myAnim = anim;

            if (_myAnim == "shock")
            {
                if (GameManager.FX_Choque != null)
                {
                    GameManager.FX_Choque.PlayFX();
                }
            }
            else if (_myAnim == "explode")
            {
                if (GameManager.FX_Explosion != null)
                {
                    GameManager.FX_Explosion.PlayFX();
                }
            }

            _sprite.PlayAnim(anim);
            _superEyesSprite.PlayAnim(anim);
            _eyesSprite.PlayAnim(anim);
        }
    }

    /// <summary>
    /// Tints only the eyes sprite. Types not listed here, such as Spikes or DoorTrigger, leave the
    /// current tint alone.
    /// </summary>
    private void ChangeColor()
    {
        switch (this.PlatformType)
        {
            case global::PlatformType.Jump:
                _eyesSprite.Color = new Color(0xb5 / 255f, 0xe6 / 255f, 0x1d / 255f, 1f);
                break;
            case global::PlatformType.Normal:
                _eyesSprite.Color = new Color(1f, 1f, 1f, 1f);
                break;
            case global::PlatformType.Speed:
                _eyesSprite.Color = new Color(0xf5 / 255f, 0xee / 255f, 0x30 / 255f, 1f);
                break;
            case global::PlatformType.DirectionSwitch:
                _eyesSprite.Color = new Color(0xf7 / 255f, 0x94 / 255f, 0x1e / 255f, 1f);
                break;
            case global::PlatformType.GravitySwitch:
                _eyesSprite.Color = new Color(0x89 / 255f, 0x39 / 255f, 0xb8 / 255f, 1f);
                break;
            case global::PlatformType.Trap:
                _eyesSprite.Color = new Color(0xc2 / 255f, 0xb5 / 255f, 0x9b / 255f, 1f);
                break;
            case global::PlatformType.BridgeTrigger:
                _eyesSprite.Color = new Color(1f, 1f, 1f, 1f);
                break;
            case global::PlatformType.Teleport:
                _eyesSprite.Color = new Color(0xd8 / 255f, 0x6a / 255f, 0xc5 / 255f, 1f);
                break;
            case global::PlatformType.Brake:
                _eyesSprite.Color = new Color(1f, 0xde / 255f, 0x16 / 255f, 1f);
                break;
            case global::PlatformType.DoubleJump:
                _eyesSprite.Color = new Color(0x05 / 255f, 0x68 / 255f, 0x39 / 255f, 1f);
                break;
            case global::PlatformType.Wait:
                _eyesSprite.Color = new Color(0x4a / 255f, 0xa5 / 255f, 0xd1 / 255f, 1f);
                break;
            case global::PlatformType.WallWalk:
                _eyesSprite.Color = new Color(0x41 / 255f, 0x29 / 255f, 0f, 1f);
                break;
            case global::PlatformType.TNT:
                _eyesSprite.Color = new Color(0xbd / 255f, 0x24 / 255f, 0x33 / 255f, 1f);
                break;
            // Boost acts on contact with no tap. ChangeColor runs from OnCollisionEnter, so the
            // speed is added here and the pending type goes back to Normal at once.
            case global::PlatformType.Boost:
                GameManager.Score.UsePlatform();
                if (DirectionType == DirectionType.Left || DirectionType == DirectionType.Right)
                {
                    rigidbody.velocity = new Vector3(rigidbody.velocity.x + 10 * Direction.x,
                        rigidbody.velocity.y, 0);
                }
                else
                {
                    rigidbody.velocity = new Vector3(rigidbody.velocity.x,
                        rigidbody.velocity.y + 10 * Direction.x, 0);
                }

                this.PlatformType = global::PlatformType.Normal;

                if (GameManager.FX_Speed != null)
                {
                    GameManager.FX_Speed.PlayFX();
                }

                break;
        }
    }

    /// <summary>
    /// The first death wins: any later call after the state leaves NotDie is ignored. Values not
    /// listed are stored with no animation and no logging.
    /// </summary>
    public void Die(Player.ActionState actionState)
    {
        if (MyActionState != ActionState.NotDie)
        {
            return;
        }

        MyActionState = actionState;

        switch (MyActionState)
        {
            case ActionState.DieByTNT:
                GameManager.LogEvent(GameManager.LevelManager.Page,
                    "Statistic",
                    "Death",
                    "TNT",
                    1);
                PlayAnim("explode");
                break;
            case ActionState.DieByX2Horn:
                GameManager.LogEvent(GameManager.LevelManager.Page,
                    "Statistic",
                    "Death",
                    "X2Horn",
                    1);
                PlayAnim("shock");
                break;
            case ActionState.DieByX2Saw:
                GameManager.LogEvent(GameManager.LevelManager.Page,
                    "Statistic",
                    "Death",
                    "X2Saw",
                    1);
                PlayAnim("shock");

                break;
            case ActionState.DieByX3Beam:
                GameManager.LogEvent(GameManager.LevelManager.Page,
                    "Statistic",
                    "Death",
                    "X3Beam",
                    1);
                PlayAnim("shock");

                break;
            case ActionState.DieByX3Missile:
                GameManager.LogEvent(GameManager.LevelManager.Page,
                    "Statistic",
                    "Death",
                    "X3Missile",
                    1);
                PlayAnim("explode");

                break;
            case ActionState.DieByX1Shock:
                PlayAnim("shock");

                GameManager.LogEvent(GameManager.LevelManager.Page,
                    "Statistic",
                    "Death",
                    "X1",
                    1);
                break;
        }
    }

    /// <summary>
    /// Reached when "explode" or "smash" finishes. The death position is logged rounded to 2 places
    /// and joined with ';'. Example: (12.347, -3.2) gives 12.35;-3.2.
    /// </summary>
    public void Die()
    {
        GameManager.LogEvent(GameManager.LevelManager.Page,
            "Statistic",
            "DeathPosition",
            Math.Round(transform.position.x, 2) + ";" + Math.Round(transform.position.y, 2),
            1);

        if (GameManager.HaveInstance)
        {
            // In rush mode a saved checkpoint is restored first. Otherwise, if the player owns
            // Checkpoint items, a popup asks: yes uses one and resets the level, and no, or a
            // failed use, returns to the menu.
            if (GameManager.LevelManager.WorldStatistic.IsRush)
            {
                if (GameManager.CheckPoint.HaveCheckPoint)
                {
                    GameManager.CheckPoint.RestoreCheckPoint(this);
                }
                else if (GameManager.ItemsManager[ItemType.Checkpoint].Quantity > 0)
                {
                    Action no = () =>
                        {
                            GoToMenu();
                            GameManager.FX_ButtonForward.Play();
                        };

                    Action yes = () =>
                        {
                            GameManager.FX_ButtonForward.Play();

                            if (GameManager.ItemsManager[ItemType.Checkpoint].Use(1))
                            {
                                GameManager.LevelManager.ResetLevel();

                                GameManager.HUD.Refresh();
                            }
                            else
                            {
                                GoToMenu();
                            }
                        };

                    PopupItem popupItem = new PopupItem(Strings.Get(StringsKeys.UseCheckpointRushTitle),
                        Strings.Get(StringsKeys.UseCheckpointRushContent),
                        StringsKeys.No, no,
                        StringsKeys.Yes, yes,
                        delegate { });

                    GameManager.PopupScript.EnqueueShow(popupItem);
                }
                else
                {
                    GoToMenu();
                }
            }
            else
            {
                // Outside rush mode the player returns to the checkpoint if there is one, and the
                // level resets otherwise.
                if (GameManager.CheckPoint.HaveCheckPoint)
                {
                    GameManager.CheckPoint.RestoreCheckPoint(this);
                }
                else
                {
                    GameManager.LevelManager.ResetLevel();
                }
            }
        }
        else
        {
            // Without a GameManager instance the current scene is simply reloaded.
            Application.LoadLevel(Application.loadedLevel);
        }
    }

    private void GoToMenu()
    {
        GameManager.GoToMenu();
    }

    /// <summary>
    /// Resets all motion and platform state to running right under gravity (0,-26,0). The sprites
    /// are cached only on the first call, and this must happen before ChangeColor and PlayAnim
    /// below use them.
    /// </summary>
    public void Activate()
    {
        gameObject.SetActiveRecursively(true);

        MyActionState = ActionState.NotDie;

        collider.enabled = true;

        if (_sprite == null)
        {
            _sprite = GetComponent<PackedSprite>();
            _sprite.SetAnimCompleteDelegate(AnimComplete);

            _eyesSprite = transform.FindChild("Eyes").GetComponent<PackedSprite>();
            _superEyesSprite = transform.FindChild("SuperEyes").GetComponent<PackedSprite>();

            _shieldSprite = transform.FindChild("Shield").GetComponent<PackedSprite>();
            _shieldSprite.SetAnimCompleteDelegate(ShieldAnimComplete);
        }

        _onPistonSafe = false;

        IsActive = true;

        // The starting velocity is deferred until the lock requested at the end is over. After
        // that the minimum-speed rule raises it to 6.
        _rigidbodyVelocityOnUpdate = new Vector3(1, 0, 0);

        Direction = new Vector3(1, -1, 0);
        Gravity = new Vector3(0, -26, 0);
        Physics.gravity = Gravity;

        LastPlatform = null;

        this.DirectionType = global::DirectionType.Right;

        LastActivePlatform = null;

        this.PlatformType = global::PlatformType.Normal;

        _cancelNextTeleport = false;

        _doWallWalk = false;

        ChangeColor();

        FixDirection();

        PlayAnim("walk");

        _lockAllNextUpdate = true;
    }

    /// <summary>
    /// Hands the complete motion and platform state to the checkpoint store, in the parameter order
    /// RestoreCheckpoint takes back.
    /// </summary>
    public void SaveCheckPoint()
    {
        GameManager.CheckPoint.SaveCheckPoint(rigidbody.velocity,
            transform.position,
            Direction,
            Gravity,
            this.DirectionType,
            MyActionState,
            LastPlatform,
            LastActivePlatform,
            this.PlatformType);
    }

    /// <summary>
    /// Sets the position and gravity at once, but defers the velocity to the first FixedUpdate
    /// after the 0.7 s lock. It also snaps the camera, clears any shield, and clears _myAnim so
    /// "walk" restarts. ChangeColor and FixDirection run last, so the tint and the orientation
    /// match the restored values.
    /// </summary>
    public void RestoreCheckpoint(Vector3 rigidBodyVelocity,
        Vector3 position,
        Vector3 direction,
        Vector3 gravity,
        DirectionType directionType,
        Player.ActionState actionState,
        GameObject lastPlatform,
        GameObject lastActivePlatform,
        PlatformType platformType)
    {
        _lockAllNextUpdate = true;

        LastPlatform = lastPlatform;
        LastActivePlatform = lastActivePlatform;
        this.PlatformType = platformType;

        _rigidbodyVelocityOnUpdate = rigidBodyVelocity;

        transform.position = position;
        Gravity = gravity;
        Physics.gravity = Gravity;
        Direction = direction;
        this.DirectionType = directionType;

        GameManager.CameraFollow.transform.position = transform.position;

        collider.enabled = true;
        _sprite.Hide(false);
        _superEyesSprite.Hide(false);
        _eyesSprite.Hide(false);

        _shieldTime = 0;
        _shieldSprite.Hide(true);
        _shieldSprite.RevertToStatic();
        GameManager.IsShieldOn = false;

        _myAnim = string.Empty;
        PlayAnim("walk");
        MyActionState = actionState;
        ChangeColor();
        FixDirection();
    }

    /// <summary>
    /// Mirrors and rotates the sprite to fit the current gravity and running direction, keeping the
    /// scale magnitudes. When gravity runs along y, x scale follows Direction.x and y scale is
    /// flipped when gravity points up. When it runs along x, the body turns 90 degrees about z.
    /// Example: Gravity (-26,0,0) gives a negative y scale.
    /// </summary>
    private void FixDirection()
    {
        if (Gravity.y != 0)
        {
            Vector3 neededScale = new Vector3(Mathf.Sign(this.Direction.x) * Mathf.Abs(transform.localScale.x), -Mathf.Sign(this.Gravity.y) * Mathf.Abs(transform.localScale.y), 1);

            if (neededScale != transform.localScale)
            {
                transform.localScale = neededScale;
            }

            if (transform.eulerAngles != Vector3.zero)
            {
                transform.eulerAngles = Vector3.zero;
            }
        }
        else
        {
            Vector3 neededScale = new Vector3(Mathf.Sign(this.Direction.x) * Mathf.Abs(transform.localScale.x), Mathf.Sign(this.Gravity.x) * Mathf.Abs(transform.localScale.y), 1);

            if (neededScale != transform.localScale)
            {
                transform.localScale = neededScale;
            }

            Vector3 neededRotation = new Vector3(0, 0, 90);

            if (neededRotation != transform.eulerAngles)
            {
                transform.eulerAngles = neededRotation;
            }
        }
    }

    /// <summary>
    /// Clears the visuals and the shield, puts physics back to normal, which undoes the gravity-off
    /// from the hedgehog walk, and parks the body at z -200. Then it returns the object to the pool
    /// and disables it.
    /// </summary>
    public void Deactivate()
    {
        PlayAnim("walk");
        _sprite.Hide(false);
        _superEyesSprite.Hide(false);
        _eyesSprite.Hide(false);
        _myAnim = string.Empty;

        _shieldTime = 0;
        _shieldSprite.Hide(true);
        _shieldSprite.RevertToStatic();
        GameManager.IsShieldOn = false;

        rigidbody.isKinematic = false;
        rigidbody.useGravity = true;
        rigidbody.velocity = Vector3.zero;

        transform.position = new Vector3(0, 0, -200);

        IsActive = false;

        GameManager.ReusableObjectsFactory.DownReusableObject(this);
        gameObject.SetActiveRecursively(false);
    }

    #region IReusableObject implementation

    /// <summary>
    /// Key under which the reusable-object factory pools this object.
    /// </summary>
    public ReusableObjectType Type
    {
        get
        {
            return ReusableObjectType.Player;
        }
    }

    /// <summary>
    /// Gates both Update and FixedUpdate. Activate sets it and Deactivate clears it.
    /// </summary>
    public bool IsActive
    {
        get;
        private set;
    }

    #endregion

    #region IOriginator implementation

    /// <summary>
    /// Any memento that is not a BasicMemento throws InvalidCastException. Only position and name
    /// are restored, and the main camera jumps to the player.
    /// </summary>
    public void SetMemento(IMemento memento)
    {
        BasicMemento basicMemento = (BasicMemento)memento;

        transform.position = new Vector3(basicMemento.X,
            basicMemento.Y,
            basicMemento.Z);
        name = basicMemento.Name;

        Camera.mainCamera.transform.position = transform.position;
    }

    /// <summary>
    /// Rotation is stored too, but SetMemento does not read it back.
    /// </summary>
    public IMemento CreateMemento()
    {
        return new BasicMemento(name,
            transform.position,
            transform.rotation.eulerAngles,
            ReusableObjectType.Player);
    }

    #endregion

    /// <summary>
    /// Only from NotDie. The collider is disabled at once, and AnimComplete calls Die() when
    /// "smash" finishes.
    /// </summary>
    public void Smash()
    {
        if (MyActionState == ActionState.NotDie)
        {
            MyActionState = ActionState.Smash;
            PlayAnim("smash");

            if (GameManager.FX_Explosion != null)
            {
                GameManager.FX_Explosion.PlayFX();
            }

            collider.enabled = false;

            GameManager.LogEvent(GameManager.LevelManager.Page,
                "Statistic",
                "Death",
                "PistonSmash",
                1);
        }
    }

    /// <summary>
    /// Only from NotDie. "explode" then ends in Die() through AnimComplete.
    /// </summary>
    public void DieByCircularSaw()
    {
        if (MyActionState == ActionState.NotDie)
        {
            MyActionState = ActionState.DieByCircularSaw;
            PlayAnim("explode");

            GameManager.LogEvent(GameManager.LevelManager.Page,
                "Statistic",
                "Death",
                "CircularSaw",
                1);
        }
    }

    /// <summary>
    /// Adds to the time left rather than replacing it, so two calls give twice
    /// Constants.ShieldTime.
    /// </summary>
    public void ActivateShield()
    {
        _shieldTime += Constants.ShieldTime;
        GameManager.IsShieldOn = true;
        _shieldSprite.PlayAnim("powerOn");
        _shieldSprite.Hide(false);
    }

    /// <summary>
    /// Counts down. A value of exactly 0 after the subtraction is pushed to -1, so the expiry
    /// branch still sees a negative value. "powerDown" starts only while "powerOn" is still
    /// animating. A value of exactly 0, as before any activation, does nothing.
    /// </summary>
    private void ShieldUpdate()
    {
        if (_shieldTime > 0)
        {
            _shieldTime -= Time.deltaTime;

            if (_shieldTime == 0)
            {
                _shieldTime--;
            }
        }
        else
        {
            if (_shieldTime < 0)
            {
                if (_shieldSprite.IsAnimating() && _shieldSprite.GetCurAnim().name == "powerOn")
                {
                    _shieldSprite.PlayAnim("powerDown");

                    if (GameManager.FX_ShieldOff != null)
                    {
                        GameManager.FX_ShieldOff.PlayFX();
                    }
                }
            }
        }
    }

    /// <summary>
    /// GameManager.IsShieldOn only clears once the power-down animation completes, not when the
    /// time runs out.
    /// </summary>
    private void ShieldAnimComplete(SpriteBase sprite)
    {
        if (_shieldSprite.GetCurAnim().name == "powerDown")
        {
            GameManager.IsShieldOn = false;
        }
    }

    /// <summary>
    /// Only from NotDie. FixedUpdate then waits for the player to land before moving to Win.
    /// </summary>
    public void BossVictory()
    {
        if (MyActionState == ActionState.NotDie)
        {
            MyActionState = ActionState.BossVictory;
        }
    }
}
