/*
 * Keeps a horizontal scroll list snapped to one of three pages, at scroll positions 0, 0.5 and 1.
 * Each frame it registers any new sprites and buttons under Mover with the shared SpriteManager
 * and points the buttons at StageSelectScript. A mouse release or an arrow call sets _goTo, and
 * Update then eases ScrollPosition toward it.
 */
using UnityEngine;

public class Slider : MonoBehaviour {

	private SpriteManager _spriteManager;
	private StageSelectScript _script;
	private float _lastGoTo = 0f;
	/// <summary>
	/// Target scroll position being moved to; null when idle.
	/// </summary>
	private float? _goTo = null;
	private UIScrollList _scrollList;
	private float _goToStep = 1f;

	/// <summary>
	/// False while an arrow-triggered move runs, so further arrow presses are ignored until the
	/// target is reached.
	/// </summary>
	private bool _canClick = true;

	// Use this for initialization
	private void Start () {
		_spriteManager = transform.parent.FindChild("SpriteManager").GetComponent<SpriteManager>();
		_script = transform.parent.FindChild("Script").GetComponent<StageSelectScript>();
		_scrollList = GetComponent<UIScrollList>();
	}
	
	// Update is called once per frame
	private void Update () {
		var mover = transform.FindChild("Mover");
		var sprites = mover.GetComponentsInChildren<PackedSprite>();
		foreach (var sprite in sprites)
		{
			// Managed marks items already registered, so each one is added to the manager only
			// once even though this scan runs every frame.
			if(!sprite.Managed)
			{
				sprite.Managed = true;
				sprite.manager = _spriteManager;
				_spriteManager.AddSprite(sprite);
				if(sprite.name == "Trophy")
					sprite.SetDrawLayer(5);
				else if(sprite.name.StartsWith("StageGoldenNut"))
					sprite.SetDrawLayer(4);
				else if(sprite.name == "Locker")
					sprite.SetDrawLayer(3);
			}
		}
		var buttons = mover.GetComponentsInChildren<UIButton>();
		foreach (var button in buttons)
		{
			if(!button.Managed)
			{
				button.Managed = true;
				button.manager = _spriteManager;
				_spriteManager.AddSprite(button);
				button.scriptWithMethodToInvoke = _script ;
			}
		}
		if(Input.GetMouseButtonUp(0))
			if(_canClick)
			{	
				float ini, mid, end;
				
				// The three distances compare the release position with reference points that lean
				// toward the last page. Example: last page 0 and position 0.3 give ini 0.3, mid
				// 0.13 and end 0.37, so the middle page 0.5 is chosen.
				if(_lastGoTo == 1f)
					ini = Mathf.Abs(_scrollList.ScrollPosition - 0.33f);
				else if(_lastGoTo == 0f)
					ini = Mathf.Abs(_scrollList.ScrollPosition - 0f);
				else
					ini = Mathf.Abs(_scrollList.ScrollPosition - 0.33f);
				
				if(_lastGoTo == 1f)
					mid = Mathf.Abs(_scrollList.ScrollPosition - 0.83f);
				else if(_lastGoTo == 0f)
					mid = Mathf.Abs(_scrollList.ScrollPosition - 0.17f);
				else
					mid = Mathf.Abs(_scrollList.ScrollPosition - 0.5f);
				
				if(_lastGoTo == 1f)
					end = Mathf.Abs(_scrollList.ScrollPosition - 1f);
				else if(_lastGoTo == 0f)
					end = Mathf.Abs(_scrollList.ScrollPosition - 0.67f);
				else
					end = Mathf.Abs(_scrollList.ScrollPosition - 0.67f);
				
				// A release within 0.005 of the middle always keeps the middle page.
				if(_scrollList.ScrollPosition < 0.505f && _scrollList.ScrollPosition > 0.495f)
					mid = 0f;
				
				_goTo = 0f;
				if(mid < ini)
				{
					if(end < mid)
						_goTo = 1f;
					else
						_goTo = 0.5f;
				}
				else
				{
					if(end < ini)
						_goTo = 1f;
					else
						_goTo = 0f;
				}
				_lastGoTo = _goTo.Value;
		}
		if(_goTo.HasValue)
		{
			var distance = _goTo.Value - _scrollList.ScrollPosition;
			if(Mathf.Abs(distance) < 0.00001f)
			{
				_goTo = null;
				_canClick = true;
			}
			else
			{
				// Moves at most _goToStep per second, so at 60 frames per second a half-page move
				// takes about 30 frames.
				distance = Mathf.Sign(distance)*Mathf.Min(Mathf.Abs(distance),_goToStep*Time.deltaTime);
				
				_scrollList.ScrollPosition += distance;
			}
		}
	}
	
	public void GoToRight()
	{
		if(!_canClick) return;
		if(_scrollList.ScrollPosition < 0.05f)
		{
			_goTo = 0.5f;
			_canClick = false;
		}
		if(_scrollList.ScrollPosition < 0.505f && _scrollList.ScrollPosition > 0.495f)
		{
			_goTo = 1f;
			_canClick = false;
		}
	}
	
	public void GoToLeft()
	{
		if(!_canClick) return;
		if(_scrollList.ScrollPosition < 0.505f && _scrollList.ScrollPosition > 0.495f)
		{
			_goTo = 0f;
			_canClick = false;
		}
		if(_scrollList.ScrollPosition > 0.995f)
		{
			_goTo = 0.5f;
			_canClick = false;
		}
	}
}
