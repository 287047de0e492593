/*
 * Drives the world-select scroll list. Refresh hands any unmanaged sprites, buttons, progress bars
 * and auto sprites under Mover to the shared SpriteManager, then fills each of the four world
 * cards from its WorldStatistic. GoToRight and GoToLeft set a target scroll position, which Update
 * approaches at a capped speed, and clicks are ignored while a move is in flight. Refresh runs
 * from OnEnable on every enable after the first and can also be called directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldSelectSlider : MonoBehaviour
{
	private SpriteManager _spriteManager;
	private WorldSelectScript _script;
	/// <summary>
	/// Scroll speed in list units per second, so crossing the whole 0..1 range takes about 0.5 s.
	/// </summary>
	private float _goToStep = 2.0f;
	private float _lastGoTo;
	private float? _goTo;
	private bool _canClick = true;
	private UIScrollList _scrollList;
	private bool _firstOnEnable = true;
	
	private void Start()
	{
		_spriteManager = transform.parent.FindChild("SpriteManager").GetComponent<SpriteManager>();
		_script = transform.parent.FindChild("Script").GetComponent<WorldSelectScript>();
		_scrollList = GetComponent<UIScrollList>();
	}

	private void OnEnable()
	{
		// The first enable is skipped because Start has not run yet, so _spriteManager and _script
		// are still unset.
		if (_firstOnEnable)
		{
			_firstOnEnable = false;
			return;
		}

		Refresh();
	}

	public void Refresh()
	{
		var mover = transform.FindChild("Mover");

		var packedSprites = mover.GetComponentsInChildren<PackedSprite>();
		foreach (var packedSprite in packedSprites)
		{
			// The Managed flag means each element is registered with the manager only once,
			// however often Refresh runs.
			if (!packedSprite.Managed)
			{
				packedSprite.Managed = true;

				packedSprite.manager = _spriteManager;
				_spriteManager.AddSprite(packedSprite);

				packedSprite.SetDrawLayer(4);

				if (packedSprite.name == "Icon" || packedSprite.name == "GoldenNuts")
					packedSprite.SetDrawLayer(5);
				else packedSprite.SetDrawLayer(4);
			}
		}

		var uiButtons = mover.GetComponentsInChildren<UIButton>();
		foreach (var uiButton in uiButtons)
		{
			if (!uiButton.Managed)
			{
				uiButton.Managed = true;

				uiButton.manager = _spriteManager;
				_spriteManager.AddSprite(uiButton);

				uiButton.SetDrawLayer(4);
				// Button callbacks are routed to the WorldSelectScript found in Start.
				uiButton.scriptWithMethodToInvoke = _script;
			}
		}

		var uiProgressBars = mover.GetComponentsInChildren<UIProgressBar>();
		foreach (var uiProgressBar in uiProgressBars)
		{
			if (!uiProgressBar.Managed)
			{
				uiProgressBar.Managed = true;

				uiProgressBar.manager = _spriteManager;
				_spriteManager.AddSprite(uiProgressBar);

				uiProgressBar.SetDrawLayer(5);
			}
		}

		var autoSprites = mover.GetComponentsInChildren<AutoSprite>();
		foreach (var autoSprite in autoSprites)
		{
			if (!autoSprite.Managed)
			{
				autoSprite.Managed = true;

				autoSprite.manager = _spriteManager;
				_spriteManager.AddSprite(autoSprite);

				autoSprite.SetDrawLayer(5);
			}
		}

		// The keys are WorldStatistics indices: 1 and 3 are the normal worlds, and 2 and 4 are
		// their Rush counterparts.
		var worldsList = mover.FindChild("WorldsList(Clone)");
		var worlds = new List<KeyValuePair<int, Transform>>();
		worlds.Add(new KeyValuePair<int, Transform>(1, worldsList.FindChild("World01")));
		worlds.Add(new KeyValuePair<int, Transform>(2, worldsList.FindChild("World01Rush")));
		worlds.Add(new KeyValuePair<int, Transform>(3, worldsList.FindChild("World02")));
		worlds.Add(new KeyValuePair<int, Transform>(4, worldsList.FindChild("World02Rush")));

		foreach (var world in worlds)
		{
			var worldStatistic = GameManager.LevelManager.WorldStatistics[world.Key];

			var completedLabelText = world.Value.transform.FindChild("CompleteLabel").GetComponent<SpriteText>();
			var goldenNutsLabelText = world.Value.transform.FindChild("GoldenNutsLabel").GetComponent<SpriteText>();

			var goldenNuts = world.Value.transform.FindChild("GoldenNuts").GetComponent<PackedSprite>();
			var locker = world.Value.transform.FindChild("Locker").GetComponent<PackedSprite>();
			var battery = world.Value.transform.FindChild("Battery").GetComponent<UIProgressBar>();

			if (worldStatistic.IsUnlocked)
			{
				goldenNuts.Color = new Color(1, 1, 1, 1);
				// Elements are hidden through alpha 0 rather than by deactivating the objects.
				locker.Color = new Color(1, 1, 1, 0);

				completedLabelText.Text = string.Empty;
				goldenNutsLabelText.Text = worldStatistic.GoldenNutsCollected + "/" + worldStatistic.GoldenNuts;

				battery.Color = new Color(1, 1, 1, 1);
				// The percentage is scaled to a fraction, e.g. 45 becomes 0.45.
				battery.Value = worldStatistic.CompletedPercentage / 100.0f;
			}
			else
			{
				goldenNuts.Color = new Color(1, 1, 1, 0);
				locker.Color = new Color(1, 1, 1, 1);

				completedLabelText.Text = string.Empty;
				goldenNutsLabelText.Text = string.Empty;

				battery.Color = new Color(1, 1, 1, 0);
			}
		}
	}

	private void Update()
	{
		if (_goTo.HasValue)
		{
			float distance = _goTo.Value - _scrollList.ScrollPosition;

			// Within 0.00001 of the target, the move ends and clicks are accepted again.
			if (Mathf.Abs(distance) < 0.00001f)
			{
				_goTo = null;
				_canClick = true;
				return;
			}

			// The step is the remaining distance capped at 2 * deltaTime in its direction; e.g.
			// with 0.5 left at 60 fps it moves about 0.033.
			distance = Mathf.Sign(distance) * Mathf.Min(Mathf.Abs(distance), _goToStep * Time.deltaTime);

			_scrollList.ScrollPosition += distance;
		}
	}

	public void GoToRight()
	{
		if (!_canClick)
			return;

		// There are only two stops, 0 and 1; a click toward the end already reached is ignored and
		// leaves clicks enabled.
		if (_scrollList.ScrollPosition < 1)
		{
			_goTo = 1;

			_canClick = false;
		}
	}

	public void GoToLeft()
	{
		if (!_canClick)
			return;

		if (_scrollList.ScrollPosition > 0)
		{
			_goTo = 0;

			_canClick = false;
		}
	}
}
