using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUD : MonoBehaviour
{
	/// <summary>
	/// Seconds left before Escape is read again; Update sets it to 0.2 after each toggle so a held
	/// key does not flip pause on and off every frame.
	/// </summary>
	float _waitEscape;

	UIButton CheckPointButton { get; set; }
	UIButton RestartButton { get; set; }
	UIButton ShieldButton { get; set; }
	SpriteText ShieldLabel { get; set; }
	SpriteText CheckpointLabel { get; set; }
	SpriteText LevelLabel { get; set; }
	SpriteText SkipLabel { get; set; }
	UIButton PauseButton { get; set; }
	UIStateToggleBtn SoundButton { get; set; }
	Camera _menuCamera;
	Player _player;
	/// <summary>
	/// Radius in world units around each HUD button inside which IsGameTouch treats a touch as
	/// aimed at that button.
	/// </summary>
	float _safeDistance = 2.0f;

	PackedSprite LeftBanner { get; set; }
	PackedSprite RightBanner { get; set; }
	PackedSprite LeftBadge { get; set; }
	PackedSprite RightBadge { get; set; }
	PackedSprite LeftWebBadge { get; set; }
	PackedSprite RightWebBadge { get; set; }

	/// <summary>
	/// Set by PauseClick so the next Update fills the pause-screen banners once, after the pause
	/// screen has been activated.
	/// </summary>
	bool _firstUpdateAfterPause;

	GameObject PauseScreen { get; set; }

	IDictionary<int, string> _worldName;

	/// <summary>
	/// Builds the id-to-name map on first call from localized strings, turning line breaks into
	/// spaces so the name fits LevelLabel's single line. Only ids 1 to 4 are filled, so any other
	/// id makes the indexer throw KeyNotFoundException.
	/// </summary>
	string GetWorldName(int id)
	{
		if (_worldName == null)
		{
			_worldName = new Dictionary<int, string>();
			_worldName[1] = Strings.Get(StringsKeys.World01Name).Replace("\n", " ");
			_worldName[2] = Strings.Get(StringsKeys.World01RushName).Replace("\n", " ");
			_worldName[3] = Strings.Get(StringsKeys.World02Name).Replace("\n", " ");
			_worldName[4] = Strings.Get(StringsKeys.World02RushName).Replace("\n", " ");
		}
		return _worldName[id];
	}

	/// <summary>
	/// Expects Init to have run first, since PauseScreen stays null until Init assigns it; hiding
	/// the pause screen here keeps it out of view when play begins.
	/// </summary>
	void Start()
	{
		PauseScreen.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Looks up every HUD element by scene name and child path; a name that does not match the
	/// scene leaves a null that throws on the next dereference. Must run before Start and before
	/// any click handler.
	/// </summary>
	public void Init()
	{
		PauseScreen = GameObject.Find("Pause").gameObject;
		SoundButton = PauseScreen.transform.FindChild("LeftPanel").FindChild("SoundButton").GetComponent<UIStateToggleBtn>();
		LevelLabel = PauseScreen.transform.FindChild("MainPanel").FindChild("LevelLabel").GetComponent<SpriteText>();
		SkipLabel = PauseScreen.transform.FindChild("LeftPanel").FindChild("SkipButton").FindChild("SkipLabel").GetComponent<SpriteText>();

		LeftBanner = PauseScreen.transform.FindChild("LeftBanner").GetComponent<PackedSprite>();
		RightBanner = PauseScreen.transform.FindChild("RightBanner").GetComponent<PackedSprite>();

		LeftBadge = LeftBanner.transform.FindChild("LeftBadge").GetComponent<PackedSprite>();
		RightBadge = RightBanner.transform.FindChild("RightBadge").GetComponent<PackedSprite>();

		LeftWebBadge = LeftBanner.transform.FindChild("LeftWebBadge").GetComponent<PackedSprite>();
		RightWebBadge = RightBanner.transform.FindChild("RightWebBadge").GetComponent<PackedSprite>();

		CheckPointButton = GameObject.Find("CheckPointButton").GetComponent<UIButton>();
		RestartButton = GameObject.Find("RestartButton").GetComponent<UIButton>();
		ShieldButton = GameObject.Find("ShieldButton").GetComponent<UIButton>();
		PauseButton = GameObject.Find("PauseButton").GetComponent<UIButton>();

		ShieldLabel = ShieldButton.transform.FindChild("ShieldLabel").GetComponent<SpriteText>();
		CheckpointLabel = CheckPointButton.transform.FindChild("CheckpointLabel").GetComponent<SpriteText>();

		// The HUD's parent carries the menu camera that IsGameTouch uses to turn screen positions
		// into world positions.
		_menuCamera = transform.parent.GetComponent<Camera>();

		// Buttons are anchored to the left screen edge at -ScreenWidth/2 + offset; with
		// ScreenWidth 16 the restart button lands at -8 + 4.85 = -3.15, keeping its y and setting
		// z to 0.
		RestartButton.transform.position = new Vector3(-GameManager.ScreenWidth / 2f + 4.85f,
													   RestartButton.transform.position.y,
													   0);

		PauseButton.transform.position = new Vector3(-GameManager.ScreenWidth / 2f + 1.89f,
													   PauseButton.transform.position.y,
													   0);

		CheckPointButton.transform.position = new Vector3(-GameManager.ScreenWidth / 2f + 1.97f,
													   CheckPointButton.transform.position.y,
													   0);

		ShieldButton.transform.position = new Vector3(-GameManager.ScreenWidth / 2f + 4.68f,
													   ShieldButton.transform.position.y,
													   0);
	}

	void Update()
	{
		if (_waitEscape > 0f)
		{
			// fixedDeltaTime is a fixed step not scaled by timeScale, so this delay still runs
			// down while paused at timeScale 0; with a 0.02 step, 0.2 lasts about ten frames.
			_waitEscape -= Time.fixedDeltaTime;
		}
		if (_waitEscape <= 0f && Input.GetKey(KeyCode.Escape))
		{
			_waitEscape = 0.2f;

			if (GameManager.IsPaused)
			{
				ResumeClick();
			}
			else
			{
				PauseClick();
			}
			return;
		}

		// Runs in the frame after PauseClick, once the banners have been activated along with the
		// pause screen.
		if (_firstUpdateAfterPause)
		{
			_firstUpdateAfterPause = false;
			if (!Constants.CanShowAds)
			{
				LeftBadge.gameObject.active = false;
				RightBadge.gameObject.active = false;

				LeftWebBadge.gameObject.active = false;
				RightWebBadge.gameObject.active = false;

				LeftBanner.gameObject.active = false;
				RightBanner.gameObject.active = false;

				return;
			}

			// The right banner plays the animation after the left one's, wrapping; with 2
			// animations and randomIndex 1 the right plays (1+1)%2 = 0.
			int randomIndex = UnityEngine.Random.Range(0, LeftBanner.animations.Length);

			LeftBanner.PlayAnim(randomIndex);
			RightBanner.PlayAnim((randomIndex + 1) % RightBanner.animations.Length);

			// Portuguese gets one badge animation and every other language the other.
			switch (Strings.MyLanguage.Value)
			{
				case SystemLanguage.Portuguese:
					LeftBadge.PlayAnim("google_br");
					RightBadge.PlayAnim("google_br");
					break;
				default:
					LeftBadge.PlayAnim("google_en");
					RightBadge.PlayAnim("google_en");
					break;
			}
		}
	}

	/// <summary>
	/// Returns false when the pointer, projected at depth 1 through the menu camera, lies within
	/// _safeDistance of any of the four HUD buttons, so gameplay can ignore touches meant for them.
	/// </summary>
	public bool IsGameTouch()
	{
		var pos = _menuCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));

		if (Vector3.Distance(pos, PauseButton.transform.position) < _safeDistance ||
			Vector3.Distance(pos, CheckPointButton.transform.position) < _safeDistance ||
			Vector3.Distance(pos, RestartButton.transform.position) < _safeDistance ||
			Vector3.Distance(pos, ShieldButton.transform.position) < _safeDistance)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Spends one checkpoint only when the player is in the NotDie state; during a tutorial tip or
	/// any other state the click does nothing.
	/// </summary>
	public void CheckPointClick()
	{
		if (GameManager.IsTutorialTip)
		{
			return;
		}

		// The player is found by name once and cached for later clicks.
		if (_player == null)
		{
			_player = GameObject.Find("Player").GetComponent<Player>();
		}

		if (_player.MyActionState != Player.ActionState.NotDie)
		{
			return;
		}

		// Use(1) decides success; on failure a fail sound plays and an "Insufficient" event is
		// logged instead of saving.
		if (GameManager.ItemsManager[ItemType.Checkpoint].Use(1))
		{
			GameManager.FX_Checkpoint.PlayFX();
			_player.SaveCheckPoint();
			Refresh();
			Google.analytics.logEvent(GameManager.LevelManager.Page, ItemType.Checkpoint.ToString(), "Use");
		}
		else
		{
			GameManager.FX_PurchaseFail.Play();
			Google.analytics.logEvent(GameManager.LevelManager.Page, ItemType.Checkpoint.ToString(), "Insufficient");
		}
	}

	/// <summary>
	/// Copies the current checkpoint and shield counts onto the button labels after each successful
	/// use.
	/// </summary>
	public void Refresh()
	{
		CheckpointLabel.Text = GameManager.ItemsManager[ItemType.Checkpoint].Quantity.ToString();
		ShieldLabel.Text = GameManager.ItemsManager[ItemType.Shield].Quantity.ToString();
	}

	public void Reset()
	{
		PauseButton.gameObject.active = true;
		CheckPointButton.gameObject.active = true;
		ShieldButton.gameObject.active = true;

		// Restart is hidden in rush worlds, here and again in ResumeClick.
		RestartButton.gameObject.active = !GameManager.LevelManager.WorldStatistic.IsRush;
		PauseScreen.gameObject.SetActiveRecursively(false);

		CheckpointLabel.Text = GameManager.ItemsManager[ItemType.Checkpoint].Quantity.ToString();
		ShieldLabel.Text = GameManager.ItemsManager[ItemType.Shield].Quantity.ToString();

		if (Constants.CanShowAds)
		{
			// Banners are pushed flush to the screen edges; with ScreenWidth 16 and width 4, the
			// left center goes to -8 + 2 = -6 and the right to 6.
			LeftBanner.transform.position = new Vector3(-GameManager.ScreenWidth / 2 + LeftBanner.width / 2,
													    LeftBanner.transform.position.y,
													    LeftBanner.transform.position.z);

			RightBanner.transform.position = new Vector3(GameManager.ScreenWidth / 2 - RightBanner.width / 2,
														 RightBanner.transform.position.y,
														 RightBanner.transform.position.z);
		}
		else
		{
			LeftBanner.gameObject.layer = 13;
			RightBanner.gameObject.layer = 13;
		}
	}

	public void PauseClick()
	{
		// Both guards make a second call harmless, as when Escape and OnApplicationPause both
		// pause.
		if (GameManager.IsTutorialTip || GameManager.IsPaused)
		{
			return;
		}

		GameManager.IsPaused = true;

		// Read before volume is zeroed so the sound toggle shows the stored preference rather than
		// the forced silence.
		var isMute = PlayerPrefs.GetInt(PlayerPrefsKeys.IsMute.ToString(), defaultValue: 0) == 1;

		Time.timeScale = 0f;

		AudioListener.volume = 0;

		CheckPointButton.gameObject.SetActiveRecursively(false);
		ShieldButton.gameObject.SetActiveRecursively(false);
		RestartButton.gameObject.active = false;
		PauseButton.gameObject.active = false;

		if (!isMute)
		{
			SoundButton.SetToggleState("on");
		}
		else
		{
			SoundButton.SetToggleState("off");
		}

		PauseScreen.gameObject.SetActiveRecursively(true);
		// Shows the world name, a space and the level number.
		LevelLabel.Text = GetWorldName(GameManager.LevelManager.WorldStatistic.Id) + " " + GameManager.LevelManager.LevelStatistic.Number;
		SkipLabel.Text = GameManager.ItemsManager[ItemType.Skip].Quantity.ToString();

		_firstUpdateAfterPause = true;
	}

	public void RestartClick()
	{
		if (GameManager.IsTutorialTip)
		{
			return;
		}

		// Restart is handed to LevelManager.Do and logged; skipped during tutorial tips.
		GameManager.LevelManager.Do();
		Google.analytics.logEvent(GameManager.LevelManager.Page, "Restart", "Use");
	}

	public void ShieldClick()
	{
		if (GameManager.IsTutorialTip)
		{
			return;
		}

		// Same flow as CheckPointClick, but with no player-state check and a fresh Find for the
		// player on each click.
		if (GameManager.ItemsManager[ItemType.Shield].Use(1))
		{
			GameManager.FX_ShieldOn.PlayFX();
			GameObject.Find("Player").GetComponent<Player>().ActivateShield();
			Refresh();
			Google.analytics.logEvent(GameManager.LevelManager.Page, ItemType.Shield.ToString(), "Use");
		}
		else
		{
			GameManager.FX_PurchaseFail.Play();
			Google.analytics.logEvent(GameManager.LevelManager.Page, ItemType.Shield.ToString(), "Insufficient");
		}
	}

	public void OnApplicationPause(bool pause)
	{
		// Runs for both true and false pause values; PauseClick's guard ignores the call if
		// already paused.
		PauseClick();
	}

	/// <summary>
	/// Reverses PauseClick: restores the buttons, time scale and stored mute preference, hides the
	/// pause screen and clears IsPaused last.
	/// </summary>
	void ResumeClick()
	{
		var isMute = PlayerPrefs.GetInt(PlayerPrefsKeys.IsMute.ToString(), defaultValue: 0) == 1;

		CheckPointButton.gameObject.SetActiveRecursively(true);
		ShieldButton.gameObject.SetActiveRecursively(true);
		RestartButton.gameObject.active = !GameManager.LevelManager.WorldStatistic.IsRush;
		PauseButton.gameObject.active = true;

		Time.timeScale = 1f;

		AudioListener.volume = isMute ? 0 : 1;

		PauseScreen.SetActiveRecursively(false);

		GameManager.IsPaused = false;
	}

	/// <summary>
	/// Restores time and audio, resumes to clear pause state, deactivates pooled objects, switches
	/// to the menu, then destroys the whole HUD root, so nothing here should be used afterwards.
	/// </summary>
	void MenuClick()
	{
		var isMute = PlayerPrefs.GetInt(PlayerPrefsKeys.IsMute.ToString(), defaultValue: 0) == 1;
		AudioListener.volume = isMute ? 0 : 1;

		Time.timeScale = 1f;

		GameManager.MusicMenu.Play();
		ResumeClick();
		GameManager.ReusableObjectsFactory.DeactivateAll();
		GameManager.GoToMenu();
		Destroy(transform.root.gameObject);
	}

	/// <summary>
	/// One skip marks the level skipped and advances; without skips, it offers nuts for the first
	/// skip package, or, when nuts fall short and buying nuts is allowed, offers the second nut
	/// package.
	/// </summary>
	void SkipClick()
	{
		var skips = GameManager.ItemsManager[ItemType.Skip];

		if (skips.Use(1))
		{
			GameManager.LevelManager.LevelStatistic.Skipped = true;
			GameManager.LevelManager.NextLevel();

			ResumeClick();
			Google.analytics.logEvent(GameManager.LevelManager.Page, ItemType.Skip.ToString(), "Use");
		}
		else
		{
			Google.analytics.logEvent(GameManager.LevelManager.Page, ItemType.Skip.ToString(), "Insufficient");

			var nuts = GameManager.ItemsManager[ItemType.Nut];
			// Index 0 of Prices and Quantities is the skip package offered; with price 10 and 15
			// nuts the trade popup is shown.
			var price = (int)skips.Prices[0];
			var quantity = skips.Quantities[0];
			if (price <= nuts.Quantity)
			{
				System.Action noPress = () => { GameManager.FX_ButtonBackward.Play(); };
                System.Action yesPress = () =>
                {
                    // Nuts are spent only when the player confirms, and Use checks the count again
                    // at that moment.
                    if (nuts.Use(price))
                    {
                        skips.Add(quantity);
                        GameManager.FX_Purchase.Play();
                        SkipLabel.Text = GameManager.ItemsManager[ItemType.Skip].Quantity.ToString();
                    }
                };
				var content = string.Format(Strings.Get(StringsKeys.NotEnoughSkipsContent), quantity.ToString(), price.ToString(), nuts.Quantity.ToString()); ;
				GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.NotEnoughSkipsTitle), content, StringsKeys.No, noPress, StringsKeys.Yes, yesPress, closedAction: () => { }));
			}
			else
			{
				if (Constants.CanBuyNuts)
				{
					// Index 1 of the nut lists supplies the amount and price shown in the store
					// offer.
					var quantity2 = nuts.Quantities[1];
					var price2 = nuts.Prices[1];
					System.Action noPress = () => { GameManager.FX_ButtonBackward.Play(); };
                    System.Action yesPress = () =>
                    {
                        GameManager.FX_ButtonForward.Play();
                        StoreScript.BuyNuts("nutspackage02");
                    };
					var content = string.Format(Strings.Get(StringsKeys.NotEnoughSkipsContent2), quantity2.ToString(), price2.ToString()); ;
					GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.NotEnoughSkipsTitle), content, StringsKeys.No, noPress, StringsKeys.Yes, yesPress, closedAction: () => { }));
				}
			}
		}
	}

	/// <summary>
	/// Stores the toggle state as the mute preference, "on" as 0 and "off" as 1; volume follows it
	/// on resume or menu.
	/// </summary>
	void SoundClick()
	{
		if (SoundButton.StateName == "on")
		{
			PlayerPrefs.SetInt(PlayerPrefsKeys.IsMute.ToString(), 0);
			PlayerPrefs.Save();
		}
		else if (SoundButton.StateName == "off")
		{
			PlayerPrefs.SetInt(PlayerPrefsKeys.IsMute.ToString(), 1);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Acts only while the banner is active, logging its current animation name and forwarding that
	/// animation's index.
	/// </summary>
	void LeftBannerClick()
	{
		if (LeftBanner.gameObject.active)
		{
			GameManager.LogEvent("Pause", "Ads", "LeftBanner", LeftBanner.GetCurAnim().name, 1);
			BannerClick(LeftBanner.GetCurAnim().index);
		}
	}

	void RightBannerClick()
	{
		if (RightBanner.gameObject.active)
		{
			GameManager.LogEvent("Pause", "Ads", "RightBanner", RightBanner.GetCurAnim().name, 1);
			BannerClick(RightBanner.GetCurAnim().index);
		}
	}

	/// <summary>
	/// The banner's animation index picks the link to open; indices other than 0 and 1 open
	/// nothing.
	/// </summary>
	void BannerClick(int index)
	{
		switch (index)
		{
			case 0:
				Application.OpenURL(Constants.SwampUrl);
				break;
			case 1:
				Application.OpenURL(Constants.SoccerUrl);
				break;
		}
	}
}
