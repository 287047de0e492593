/*
 * Shows popups one at a time by sliding a popup camera into place. EnqueueShow shows an item at
 * once if nothing is up, and otherwise queues it. Show takes every UI camera except the first out
 * of the UIManager, fills the labels, hides buttons without labels and starts Opening. Update
 * accelerates the camera toward its target each frame. A click in the Show state calls Hide, which
 * restores the cameras and starts Closing, and then runs the button's action. When closing ends,
 * the panel deactivates, the closed action runs and the next queued item is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


public class PopupScript : MonoBehaviour
{
    public enum PopupState
    {
        Hide,
        Opening,
        Show,
        Closing
    }

    private SpriteText  _titleLabel;
    private SpriteText _contentLabel;
    private SpriteText _leftLabel;
    private SpriteText _centerLabel;
    private SpriteText _rightLabel;
    private UIButton _leftButton;
    private UIButton _centerButton;
    private UIButton _rightButton;

    private Action _rightAction;
    private Action _leftAction;
    private Action _centerAction;
    private Action _closedAction;

    public PopupState State { get; private set; }

    private Transform _camera;
    /// <summary>
    /// The camera rests at the show position while a popup is visible; the hide position is 20
    /// units lower.
    /// </summary>
    private readonly Vector3 _showPosition = new Vector3(0, 0, -10);
    private readonly Vector3 _hidePosition = new Vector3(0, -20, -10);
    /// <summary>
    /// Constant acceleration starting from rest. Covering 20 units needs 0.5 × 200 × t² = 20, so t
    /// is about 0.45 s.
    /// </summary>
    private float _yAcc = 200;
    private float _ySpeed;

    private PackedSprite _blackBackGround;

    private IList<EZCameraSettings> _tempCameras = new List<EZCameraSettings>();

    // Use this for initialization
	void Start () 
    {
        _titleLabel = transform.parent
                   .FindChild("TitleLabel")
                   .GetComponent<SpriteText>();

        _contentLabel = transform.parent
                   .FindChild("ContentLabel")
                   .GetComponent<SpriteText>();

        _leftLabel = transform.parent
                   .FindChild("LeftButton")
                   .FindChild("LeftLabel")
                   .GetComponent<SpriteText>();

        _centerLabel = transform.parent
                   .FindChild("CenterButton")
                   .FindChild("CenterLabel")
                   .GetComponent<SpriteText>();


        _rightLabel = transform.parent
                   .FindChild("RightButton")
                   .FindChild("RightLabel")
                   .GetComponent<SpriteText>();

        _leftButton = transform.parent
                   .FindChild("LeftButton")
                   .GetComponent<UIButton>();

        _centerButton = transform.parent
                   .FindChild("CenterButton")
                   .GetComponent<UIButton>();

        _rightButton = transform.parent
                   .FindChild("RightButton")
                   .GetComponent<UIButton>();

        _camera = transform.parent.FindChild("PopupCamera");

        _blackBackGround = transform.parent.FindChild("BlackBackground").GetComponent<PackedSprite>();
        // The dark backdrop appears only once the popup is fully open.
        _blackBackGround.gameObject.active = false;
        State = PopupState.Hide;

        _camera.localPosition = _hidePosition;

        State = PopupState.Hide;

        GameManager.PopupScript = this;
        // Stays inactive until Show activates it.
        transform.parent.gameObject.SetActiveRecursively(false);
    }
	
	// Update is called once per frame
	void Update () 
    {
        var deltaTime = Time.deltaTime;
        // Time.deltaTime is 0 while the time scale is 0, so fixedDeltaTime is used to keep the
        // slide moving when the game is paused.
        if (deltaTime == 0)
        {
            deltaTime = Time.fixedDeltaTime;
        }

        switch (State)
        {
            case PopupState.Hide:
                break;

            case PopupState.Opening:
                var deltaToShowPosition = _showPosition - _camera.localPosition;
                var normalToShowPosition = deltaToShowPosition.normalized;

                _ySpeed += _yAcc * deltaTime;
                var deltaY = _ySpeed * deltaTime;

                // Steps toward the target while it is farther than one step, then snaps, so the
                // camera never overshoots.
                if (Vector3.Distance(_showPosition, _camera.localPosition) > deltaY)
                {
                    _camera.localPosition += normalToShowPosition * deltaY;
                }
                else
                {
                    _camera.localPosition = _showPosition;
                    State = PopupState.Show;
                    _blackBackGround.gameObject.active = true;
                }

                
                break;

            case PopupState.Show:
                break;

            case PopupState.Closing:
                var deltaToHidePosition = _hidePosition - _camera.localPosition;
                var normalToHidePosition = deltaToHidePosition.normalized;

                _ySpeed += _yAcc * deltaTime;
                deltaY = _ySpeed * deltaTime;

                if (Vector3.Distance(_hidePosition, _camera.localPosition) > deltaY)
                {
                    _camera.localPosition += normalToHidePosition * deltaY;
                }
                else
                {
                    _camera.localPosition = _hidePosition;
                    State = PopupState.Hide;
                    // Deactivation happens before the closed action and the next Show; Show
                    // reactivates the hierarchy for the queued item.
                    transform.parent.gameObject.SetActiveRecursively(false);

                    if (_closedAction != null)
                    {
                        _closedAction();
                    }


                    // Items queued while this one was up are shown here, one per close.
                    if (_queue.Count > 0)
                    {
                        var popupItem = _queue.Dequeue();
                        Show(popupItem);
                    }
                  }
                break;
        }

	}

    /// <summary>
    /// Holds items that arrived while a popup was opening, showing or closing.
    /// </summary>
    private readonly System.Collections.Generic.Queue<PopupItem> _queue = new System.Collections.Generic.Queue<PopupItem>();

    public void EnqueueShow(PopupItem popupItem)
    {
        // Only the Hide state shows directly; Opening, Show and Closing all queue the item.
        if (State == PopupState.Hide)
        {
            Show(popupItem);
        }
        else
        {
            _queue.Enqueue(popupItem);
        }
    }

    private void Show(PopupItem popupItem)
    {
        // Moves every UI camera after index 0 into _tempCameras, leaving one camera registered
        // while the popup is up. Hide puts them back.
        _tempCameras.Clear();
        while (GameManager.UIManager.uiCameras.Length != 1)
        {
            _tempCameras.Add(GameManager.UIManager.uiCameras[1]);
            GameManager.UIManager.RemoveCamera(1);
        }
        // Activating the whole hierarchy also re-enables buttons hidden by an earlier popup;
        // buttons without a label are hidden again below.
        transform.parent.gameObject.SetActiveRecursively(true);
        _blackBackGround.gameObject.active = false;
        
        _titleLabel.Text = popupItem.Title;
        _contentLabel.Text = popupItem.Content;
        
        // Left
        if (popupItem.LeftLabel != null)
        {
            _leftLabel.Text = popupItem.LeftLabel;
            _leftAction = popupItem.LeftAction;
        }
        else
        {
            _leftButton.gameObject.SetActiveRecursively(false);
        }

        // Center
        if (popupItem.CenterLabel != null)
        {
            _centerLabel.Text = popupItem.CenterLabel;
            _centerAction = popupItem.CenterAction;
        }
        else
        {
            _centerButton.gameObject.SetActiveRecursively(false);
        }

        // Center
        if (popupItem.CenterLabel != null)
        {
            _centerLabel.Text = popupItem.CenterLabel;
            _centerAction = popupItem.CenterAction;
        }
        else
        {
            _centerButton.gameObject.SetActiveRecursively(false);
        }

        // Right
        if (popupItem.RightLabel != null)
        {
            _rightLabel.Text = popupItem.RightLabel;
            _rightAction = popupItem.RightAction;
        }
        else
        {
            _rightButton.gameObject.SetActiveRecursively(false);
        }

        _closedAction = popupItem.ClosedAction;


        // Each slide starts from rest.
        _ySpeed = 0;

        State = PopupState.Opening;
    }

    public void Hide()
    {
        // Clicks call Hide before running their action. A popup enqueued by that action therefore
        // finds the state Closing and waits in the queue.
        State = PopupState.Closing;
        _ySpeed = 0;

        // Re-adds the saved cameras in their original order at indices 1, 2 and so on; the list is
        // cleared at the next Show.
        for (int i = 0; i < _tempCameras.Count; i++)
            GameManager.UIManager.AddCamera(_tempCameras[i].camera, _tempCameras[i].mask, _tempCameras[i].rayDepth, i + 1);

        _blackBackGround.gameObject.active = false;
    }

    public void RightClick()
    {
        // Clicks count only in the Show state, so taps during the slide are ignored and repeated
        // taps run the action once.
        if (State == PopupState.Show)
        {
            Hide();

            if (_rightAction != null)
            {
                _rightAction();
            }
        }
    }

    public void LeftClick()
    {
        if (State == PopupState.Show)
        {
            Hide();

            if (_leftAction != null)
            {
                _leftAction();
            }
        }
    }

    public void CenterClick()
    {
        if (State == PopupState.Show)
        {
            Hide();

            if (_centerAction != null)
            {
                _centerAction();
            }
        }
    }
}
