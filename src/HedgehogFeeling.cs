/*
 * Positions a hedgehog sprite between the player and the object named Vortex while a happy or sad
 * hedgehog sound effect plays. Reset must run before Update does anything: it caches the sprites,
 * picks one of three child hedgehog sprites and looks up Vortex, Player and the main camera. Each
 * frame, Update then either places the sprite on an inset screen edge or at the midpoint toward
 * the jail and plays the matching animation, or hides it again.
 */
using UnityEngine;

public class HedgehogFeeling : MonoBehaviour
{
    #region Variables
    private Transform _jail;
    private Transform _camera;
    private Transform _player;
    private PackedSprite _sprite;
    private float _side;
    private int _id;
    private PackedSprite[] _hedgehog = new PackedSprite[3];
    #endregion
    #region Methods
    private bool IsActive { get; set; }
    private void Init()
    {
        _sprite = GetComponent<PackedSprite>();
        // Edge inset derived from the sprite size: a 2 by 1 sprite gives 1.6, used whole for the
        // left and right edges and times 0.8 (1.28) for the top and bottom.
        _side = Mathf.Max(_sprite.height, _sprite.width) * 0.8f;
        for (int i = 0; i < _hedgehog.Length; i++)
        {
            // Expects children named Hedgehog1 to Hedgehog3, one per array slot.
            _hedgehog[i] = transform.FindChild("Hedgehog" + (i + 1)).GetComponent<PackedSprite>();
        }
    }
    public void Reset()
    {
        // Init runs once, on the first Reset, because _sprite stays set afterwards.
        if (_sprite == null)
        {
            Init();
        }
        IsActive = false;
        // The selected level index modulo 3 picks the hedgehog, e.g. index 7 gives 1 (Hedgehog2);
        // without a GameManager instance a random one of the three is used.
        _id = GameManager.HaveInstance ? GameManager.LevelManager.SelectedLevel % 3 : Random.Range(0, 3);
        for (int i = 0; i < _hedgehog.Length; i++)
        {
            _hedgehog[i].RevertToStatic();
            _hedgehog[i].Hide(true);
        }
        var jail = GameObject.Find("Vortex");
        if (jail != null)
        {
            _jail = jail.transform;
        }
        else
        {
            // Leaving IsActive false here makes Update a no-op until a later Reset finds both
            // Vortex and Player.
            return;
        }
        var player = GameObject.Find("Player");
        if (player != null)
        {
            _player = player.transform;
        }
        else
        {
            return;
        }
        _camera = Camera.mainCamera.transform;
        IsActive = true;
    }
    #endregion
    #region MonoBehaviour messages
    private void Update()
    {
        if (!IsActive)
        {
            return;
        }
        var pos = new Vector3(_player.position.x, _player.position.y, 0);
        if (Time.timeScale > 0)
        {
            if (GameManager.FX_Hedgehog_Happy.IsPlaying || GameManager.FX_Hedgehog_Sad.IsPlaying)
            {
                if (Vector3.Distance(_jail.position, _player.position) > 5 && !GameManager.IsTutorialTip)
                {
                    // Direction from the player to the jail, normalized into 0..2π so the four
                    // sector tests below cover the full circle.
                    var angle = Mathf.Atan2(_jail.position.y - pos.y, _jail.position.x - pos.x);
                    while (angle < 0) angle += Mathf.PI * 2;
                    var maxY = _camera.position.y + GameManager.ScreenHeight / 2 - _side * 0.8f;
                    var minY = _camera.position.y - GameManager.ScreenHeight / 2 + _side * 0.8f;
                    var minX = _camera.position.x - GameManager.ScreenWidth / 2 + _side;
                    var maxX = _camera.position.x + GameManager.ScreenWidth / 2 - _side;
                    // Angle of the screen diagonal; it splits directions into the top, left,
                    // bottom and right edge sectors.
                    var quadAngle = Mathf.Atan2(GameManager.ScreenHeight, GameManager.ScreenWidth);
                    var tg = Mathf.Tan(angle);
                    var cameraPos = Vector3.zero;
                    if (angle >= quadAngle && angle <= Mathf.PI - quadAngle)
                    {
                        // Each branch intersects the line through the jail with slope tan(angle)
                        // with one inset edge. Example: player (0,0), jail (20,0), camera at the
                        // origin, screen width 10, _side 1: angle 0 falls in the right sector,
                        // giving (4, 0).
                        cameraPos = new Vector3((maxY - _jail.position.y) / tg + _jail.position.x, maxY, 0);
                    }
                    else if (angle >= Mathf.PI -quadAngle && angle <= Mathf.PI + quadAngle)
                    {
                        cameraPos = new Vector3(minX, _jail.position.y + (minX - _jail.position.x) * tg, 0);
                    }
                    else if (angle >= Mathf.PI +quadAngle && angle <= 2*Mathf.PI - quadAngle)
                    {
                        cameraPos = new Vector3((minY - _jail.position.y) / tg + _jail.position.x, minY, 0);
                    }
                    else if (angle <= quadAngle || angle >= 2 * Mathf.PI - quadAngle)
                    {
                        cameraPos = new Vector3(maxX, _jail.position.y + (maxX - _jail.position.x) * tg, 0);
                    }

                    var trueCameraPos = (_jail.position + pos) / 2;

                    // Whichever point lies nearer the player wins; in the example above (4,0)
                    // beats the midpoint (10,0).
                    if (Vector3.Distance(cameraPos, pos) < Vector3.Distance(trueCameraPos, pos))
                    {
                        transform.position = cameraPos;
                    }
                    else
                    {
                        transform.position = trueCameraPos;
                    }

                    if (_sprite.IsHidden())
                    {
                        _sprite.Hide(false);
                        _hedgehog[_id].Hide(false);
                    }

                    if (GameManager.FX_Hedgehog_Happy.IsPlaying)
                    {
                        if (!_hedgehog[_id].IsAnimating())
                        {
                            _hedgehog[_id].PlayAnim("happy");
                        }
                    }
                    else if (GameManager.FX_Hedgehog_Sad.IsPlaying)
                    {
                        if (!_hedgehog[_id].IsAnimating())
                        {
                            _hedgehog[_id].PlayAnim("sad");
                        }
                    }
                    return;
                }
            }
        }

        // Reached when time is paused, no hedgehog effect plays, the player is within 5 units of
        // the jail or a tutorial tip shows.
        if (!_sprite.IsHidden())
        {
            _sprite.RevertToStatic();
            _hedgehog[_id].RevertToStatic();
            _sprite.Hide(true);
            _hedgehog[_id].Hide(true);
        }       
        #endregion
    }
}
