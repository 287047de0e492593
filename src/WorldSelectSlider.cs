using UnityEngine;
using System.Collections.Generic;

public class WorldSelectSlider : MonoBehaviour
{
	private SpriteManager _spriteManager;
	private WorldSelectScript _script;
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
		foreach (var remaind in packedSprites)
		{
			if (!remaind.Managed)
			{
				remaind.Managed = true;

				remaind.manager = _spriteManager;
				_spriteManager.AddSprite(remaind);

				remaind.SetDrawLayer(4);

				if (remaind.name == "Icon" || remaind.name == "GoldenNuts")
					remaind.SetDrawLayer(5);
				else remaind.SetDrawLayer(4);
			}
		}

		var uiButtons = mover.GetComponentsInChildren<UIButton>();
		foreach (var remaind in uiButtons)
		{
			if (!remaind.Managed)
			{
				remaind.Managed = true;

				remaind.manager = _spriteManager;
				_spriteManager.AddSprite(remaind);

				remaind.SetDrawLayer(4);
				remaind.scriptWithMethodToInvoke = _script;
			}
		}

		var uiProgressBars = mover.GetComponentsInChildren<UIProgressBar>();
		foreach (var remaind in uiProgressBars)
		{
			if (!remaind.Managed)
			{
				remaind.Managed = true;

				remaind.manager = _spriteManager;
				_spriteManager.AddSprite(remaind);

				remaind.SetDrawLayer(5);
			}
		}

		var autoSprites = mover.GetComponentsInChildren<AutoSprite>();
		foreach (var remaind in autoSprites)
		{
			if (!remaind.Managed)
			{
				remaind.Managed = true;

				remaind.manager = _spriteManager;
				_spriteManager.AddSprite(remaind);

				remaind.SetDrawLayer(5);
			}
		}

		var worldsList = mover.FindChild("WorldsList(Clone)");
		var dict = new List<KeyValuePair<int, Transform>>();
		dict.Add(new KeyValuePair<int, Transform>(1, worldsList.FindChild("World01")));
		dict.Add(new KeyValuePair<int, Transform>(2, worldsList.FindChild("World01Rush")));
		dict.Add(new KeyValuePair<int, Transform>(3, worldsList.FindChild("World02")));
		dict.Add(new KeyValuePair<int, Transform>(4, worldsList.FindChild("World02Rush")));

		foreach (var remaind in dict)
		{
			var worldStatistic = GameManager.LevelManager.WorldStatistics[remaind.Key];

			var completedLabelText = remaind.Value.transform.FindChild("CompleteLabel").GetComponent<SpriteText>();
			var goldenNutsLabelText = remaind.Value.transform.FindChild("GoldenNutsLabel").GetComponent<SpriteText>();

			var goldenNuts = remaind.Value.transform.FindChild("GoldenNuts").GetComponent<PackedSprite>();
			var locker = remaind.Value.transform.FindChild("Locker").GetComponent<PackedSprite>();
			var battery = remaind.Value.transform.FindChild("Battery").GetComponent<UIProgressBar>();

			if (worldStatistic.IsUnlocked)
			{
				goldenNuts.Color = new Color(1, 1, 1, 1);
				locker.Color = new Color(1, 1, 1, 0);

				completedLabelText.Text = string.Empty;
				goldenNutsLabelText.Text = worldStatistic.GoldenNutsCollected + "/" + worldStatistic.GoldenNuts;

				battery.Color = new Color(1, 1, 1, 1);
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

			if (Mathf.Abs(distance) < 0.00001f)
			{
				_goTo = null;
				_canClick = true;
				return;
			}

			distance = Mathf.Sign(distance) * Mathf.Min(Mathf.Abs(distance), _goToStep * Time.deltaTime);

			_scrollList.ScrollPosition += distance;
		}
	}

	public void GoToRight()
	{
		if (!_canClick)
			return;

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
