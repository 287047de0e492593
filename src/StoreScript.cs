/*
 * Drives the in-game store screen. The first OnEnable and the first Update cache references to the
 * store's scroll lists, labels and buttons. On each later enable it picks a default tab, refreshes
 * every quantity and price label from GameManager's item and skill managers, and leaves the hiding
 * of unused lists to the next Update. Tab buttons leave one of the five scroll lists active, and
 * buy buttons spend nuts on items or the magnet skill, or start an Android in-app purchase for nut
 * bundles. StoreScriptSlider keeps each scroll list as wide as the screen and registers newly
 * enabled bundle sprites and buttons with the shared sprite manager.
 */
using UnityEngine;

public class StoreScript : MonoBehaviour
{
	#region Fields
	private SpriteText _topLabel;
	private SpriteText _nutsQuantityLabel, _shieldsQuantityLabel, _checkpointsQuantityLabel, _skipsQuantityLabel, _magnetLevelLabel;
	private UIScrollList _nutsScrollList, _magnetScrollList, _shieldScrollList, _checkpointScrollList, _skipScrollList;
	private UIButton _backButton, _topFreeNutsButton;

	/// <summary>
	/// _firstUpdate and _firstEnable gate the one-time lookups; _doDisable carries the tab layout
	/// chosen in OnEnable over to the next Update.
	/// </summary>
	private bool _firstUpdate = true, _firstEnable = true, _doDisable = false;
	#endregion

	#region Unity Methods
	private void Start()
	{
		// Registers RefreshValues as GameManager's NutsPurchased callback and exposes this
		// instance, so code outside this class can refresh the store labels.
		GameManager.NutsPurchased = RefreshValues;
		GameManager.StoreScript = this;
	}

	private void OnEnable()
	{
		// Unity calls OnEnable before Start, so the first enable only caches the scroll lists and
		// buttons; refreshing waits for later enables, by which time the first Update has cached
		// the labels RefreshValues writes to.
		if (_firstEnable)
		{
			_firstEnable = false;

			_nutsScrollList = transform.parent.FindChild("ScrollLists").FindChild("NutsScrollList").GetComponent<UIScrollList>();
			_magnetScrollList = transform.parent.FindChild("ScrollLists").FindChild("MagnetScrollList").GetComponent<UIScrollList>();
			_shieldScrollList = transform.parent.FindChild("ScrollLists").FindChild("ShieldScrollList").GetComponent<UIScrollList>();
			_checkpointScrollList = transform.parent.FindChild("ScrollLists").FindChild("CheckpointScrollList").GetComponent<UIScrollList>();
			_skipScrollList = transform.parent.FindChild("ScrollLists").FindChild("SkipScrollList").GetComponent<UIScrollList>();

			_backButton = transform.parent.FindChild("BackButton").GetComponent<UIButton>();
			_topFreeNutsButton = transform.parent.FindChild("TopFreeNutsButton").GetComponent<UIButton>();
		}
		else
		{
			//default click
			if (Constants.CanBuyNuts)
			{
				GameObject.Find("NutButton").GetComponent<UIRadioBtn>().Value = true;
			}
			else
			{
				GameObject.Find("MagnetButton").GetComponent<UIRadioBtn>().Value = true;
			}

			RefreshValues();
			// Which lists are visible is applied in the next Update, not here.
			_doDisable = true;
			// The page name matches the default tab, so it is Store_Nut when nuts can be bought
			// and Store_MagnetArea otherwise.
			Google.analytics.logPageView(Constants.CanBuyNuts ? "Store_Nut" : "Store_" + SkillType.MagnetArea.ToString());
		}
	}

	/// <summary>
	/// Rewrites every quantity, level and price label from the managers' current state; it needs
	/// the labels cached in the first Update and the scroll lists cached in the first OnEnable, and
	/// runs again after each successful purchase.
	/// </summary>
	public void RefreshValues()
	{
		_topLabel.Text = GameManager.ItemsManager[ItemType.Nut].Quantity.ToString();

		_nutsQuantityLabel.Text = GameManager.ItemsManager[ItemType.Nut].Quantity.ToString();
		_shieldsQuantityLabel.Text = GameManager.ItemsManager[ItemType.Shield].Quantity.ToString();
		_checkpointsQuantityLabel.Text = GameManager.ItemsManager[ItemType.Checkpoint].Quantity.ToString();
		_skipsQuantityLabel.Text = GameManager.ItemsManager[ItemType.Skip].Quantity.ToString();

		// Shown as points over maximum, e.g. 2 points of 5 gives 2 / 5.
		_magnetLevelLabel.Text = GameManager.SkillsManager[SkillType.MagnetArea].Points.ToString() + " / " + GameManager.SkillsManager[SkillType.MagnetArea].MaxPoints.ToString();
        
		GameObject progressBarRoot = GameObject.Find("MagnetProgressBar");
		// GameObject.Find only returns active objects, so the bar and its price label are skipped
		// while the magnet list is hidden.
		if (progressBarRoot != null)
		{
			UIProgressBar bar = progressBarRoot.GetComponent<UIProgressBar>();
			// Both sides are cast to float so that 2 of 5 points fill 0.4 of the bar instead of
			// the integer result 0.
			bar.Value = (float)GameManager.SkillsManager[SkillType.MagnetArea].Points / (float)GameManager.SkillsManager[SkillType.MagnetArea].MaxPoints;

			// The price label shows max when the skill has no price.
			if (GameManager.SkillsManager[SkillType.MagnetArea].Price.HasValue)
			{
				progressBarRoot.transform.parent.FindChild("PriceLabel").GetComponent<SpriteText>().Text = GameManager.SkillsManager[SkillType.MagnetArea].Price.Value.ToString();
			}
			else
			{
				progressBarRoot.transform.parent.FindChild("PriceLabel").GetComponent<SpriteText>().Text = "max";
			}
		}

		Item nutItem = GameManager.ItemsManager[ItemType.Nut];
		Transform nutsRoot = _nutsScrollList.transform.FindChild("Mover").FindChild("StoreNuts(Clone)");
		// Panel names come from the 1-based index: i = 0 looks up Bundle01Panel, and i = 9 would
		// look up Bundle010Panel. The loop runs over Quantities, so Prices needs at least as many
		// entries and the prefab as many panels.
		for (int i = 0;i<nutItem.Quantities.Count;i++)
		{
			nutsRoot.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("QuantityLabel").GetComponent<SpriteText>().Text = nutItem.Quantities[i] + "x";
			// Nut bundles are bought through in-app purchase and get a dollar sign; the items
			// below are paid for in nuts, so their prices show as plain numbers.
			nutsRoot.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("PriceLabel").GetComponent<SpriteText>().Text = "$" + nutItem.Prices[i];
		}

		Item shieldItem = GameManager.ItemsManager[ItemType.Shield];
		Transform shieldsRoot = _shieldScrollList.transform.FindChild("Mover").FindChild("StoreShield(Clone)");
		for (int i = 0; i < shieldItem.Quantities.Count; i++)
		{
			shieldsRoot.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("QuantityLabel").GetComponent<SpriteText>().Text = shieldItem.Quantities[i] + "x";
			shieldsRoot.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("PriceLabel").GetComponent<SpriteText>().Text = shieldItem.Prices[i].ToString();
		}

		Item checkpointItem = GameManager.ItemsManager[ItemType.Checkpoint];
		Transform checkpointsRoot = _checkpointScrollList.transform.FindChild("Mover").FindChild("StoreCheckpoint(Clone)");
		for (int i = 0; i < checkpointItem.Quantities.Count; i++)
		{
			checkpointsRoot.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("QuantityLabel").GetComponent<SpriteText>().Text = checkpointItem.Quantities[i] + "x";
			checkpointsRoot.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("PriceLabel").GetComponent<SpriteText>().Text = checkpointItem.Prices[i].ToString();
		}

		Item skipItem = GameManager.ItemsManager[ItemType.Skip];
		Transform skipsRoot = _skipScrollList.transform.FindChild("Mover").FindChild("StoreSkip(Clone)");
		for (int i = 0; i < skipItem.Quantities.Count; i++)
		{
			skipsRoot.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("QuantityLabel").GetComponent<SpriteText>().Text = skipItem.Quantities[i] + "x";
			skipsRoot.FindChild("Bundle0" + (i + 1) + "Panel").FindChild("PriceLabel").GetComponent<SpriteText>().Text = skipItem.Prices[i].ToString();
		}
	}

	private void Update()
	{
		// Escape leaves the store by calling Back directly.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Back();
		}

		// Applies the layout flagged by OnEnable: either the nut list or the magnet list stays
		// active, depending on whether nuts can be bought, and the other three lists are hidden.
		if (_doDisable)
		{
			_nutsScrollList.gameObject.SetActiveRecursively(Constants.CanBuyNuts);
			_magnetScrollList.gameObject.SetActiveRecursively(!Constants.CanBuyNuts);

			_shieldScrollList.gameObject.SetActiveRecursively(false);
			_checkpointScrollList.gameObject.SetActiveRecursively(false);
			_skipScrollList.gameObject.SetActiveRecursively(false);

			_doDisable = false;

			// When nuts can't be bought, the nut tab button is deactivated and its quantity label
			// is hidden, and both are moved to layer 13.
			if (Constants.CanBuyNuts == false)
			{
				GameObject.Find("NutButton").gameObject.layer = 13;
				GameObject.Find("NutButton").gameObject.active = false;
				_nutsQuantityLabel.Hide(true);
				_nutsQuantityLabel.gameObject.layer = 13;
			}
		}

		// Runs once, after the first OnEnable has cached the two buttons positioned below.
		if (_firstUpdate)
		{
			_firstUpdate = false;

			_topLabel = transform.parent.FindChild("TopFreeNutsButton").FindChild("NutsLabel").GetComponent<SpriteText>();

			_nutsQuantityLabel = transform.parent.FindChild("BottomBar").FindChild("NutButton").FindChild("QuantityLabel").GetComponent<SpriteText>();
			_shieldsQuantityLabel = transform.parent.FindChild("BottomBar").FindChild("ShieldButton").FindChild("QuantityLabel").GetComponent<SpriteText>();
			_checkpointsQuantityLabel = transform.parent.FindChild("BottomBar").FindChild("CheckpointButton").FindChild("QuantityLabel").GetComponent<SpriteText>();
			_skipsQuantityLabel = transform.parent.FindChild("BottomBar").FindChild("SkipButton").FindChild("QuantityLabel").GetComponent<SpriteText>();

			_magnetLevelLabel = transform.parent.FindChild("BottomBar").FindChild("MagnetButton").FindChild("QuantityLabel").GetComponent<SpriteText>();

			// Pins the back button 0.9 units from the screen's left edge. With ScreenWidth 20 and
			// button width 2 the x is -10 + 1 + 0.9 = -8.1, and the free nuts button below mirrors
			// this at 8.1.
			_backButton.transform.position = new Vector3(-(GameManager.ScreenWidth / 2f) + _backButton.width / 2f + 0.9f, _backButton.transform.position.y, 0);
			_topFreeNutsButton.transform.position = new Vector3((GameManager.ScreenWidth / 2f) - _topFreeNutsButton.width / 2f - 0.9f, _topFreeNutsButton.transform.position.y, 0);
		}
	}
	#endregion

	#region Main Buttons
	/// <summary>
	/// Each tab handler logs a page view only when its list was hidden, so tapping the open tab
	/// again is not counted. It then activates that list and deactivates the other four.
	/// </summary>
	public void NutClick()
	{
		if (_nutsScrollList.gameObject.active == false)
		{
			Google.analytics.logPageView("Store_" + ItemType.Nut.ToString());
		}

		GameManager.FX_ButtonForward.Play();
		_nutsScrollList.gameObject.SetActiveRecursively(true);
		_magnetScrollList.gameObject.SetActiveRecursively(false);
		_shieldScrollList.gameObject.SetActiveRecursively(false);
		_checkpointScrollList.gameObject.SetActiveRecursively(false);
		_skipScrollList.gameObject.SetActiveRecursively(false);
	}

	public void MagnetClick()
	{
		if (_magnetScrollList.gameObject.active == false)
		{
			Google.analytics.logPageView("Store_" + SkillType.MagnetArea.ToString());
		}

		GameManager.FX_ButtonForward.Play();
		_nutsScrollList.gameObject.SetActiveRecursively(false);
		_magnetScrollList.gameObject.SetActiveRecursively(true);
		_shieldScrollList.gameObject.SetActiveRecursively(false);
		_checkpointScrollList.gameObject.SetActiveRecursively(false);
		_skipScrollList.gameObject.SetActiveRecursively(false);
	}

	public void ShieldClick()
	{
		if (_shieldScrollList.gameObject.active == false)
		{
			Google.analytics.logPageView("Store_" + ItemType.Shield.ToString());
		}

		GameManager.FX_ButtonForward.Play();
		_nutsScrollList.gameObject.SetActiveRecursively(false);
		_magnetScrollList.gameObject.SetActiveRecursively(false);
		_shieldScrollList.gameObject.SetActiveRecursively(true);
		_checkpointScrollList.gameObject.SetActiveRecursively(false);
		_skipScrollList.gameObject.SetActiveRecursively(false);
	}

	public void CheckpointClick()
	{
		if (_checkpointScrollList.gameObject.active == false)
		{
			Google.analytics.logPageView("Store_" + ItemType.Checkpoint.ToString());
		}

		GameManager.FX_ButtonForward.Play();
		_nutsScrollList.gameObject.SetActiveRecursively(false);
		_magnetScrollList.gameObject.SetActiveRecursively(false);
		_shieldScrollList.gameObject.SetActiveRecursively(false);
		_checkpointScrollList.gameObject.SetActiveRecursively(true);
		_skipScrollList.gameObject.SetActiveRecursively(false);
	}

	public void SkipClick()
	{
		if (_skipScrollList.gameObject.active == false)
		{
			Google.analytics.logPageView("Store_" + ItemType.Skip.ToString());
		}

		GameManager.FX_ButtonForward.Play();
		_nutsScrollList.gameObject.SetActiveRecursively(false);
		_magnetScrollList.gameObject.SetActiveRecursively(false);
		_shieldScrollList.gameObject.SetActiveRecursively(false);
		_checkpointScrollList.gameObject.SetActiveRecursively(false);
		_skipScrollList.gameObject.SetActiveRecursively(true);
	}

	public void BackClick()
	{
		GameManager.FX_ButtonBackward.Play();
		Back();
	}

	/// <summary>
	/// Deactivates the whole store panel through the parent, then asks the panel manager to bring
	/// the Title panel back in.
	/// </summary>
	private void Back()
	{
		transform.parent.gameObject.SetActiveRecursively(false);

		GameManager.FX_ButtonBackward.Play();		
		GameManager.PanelManager.BringIn("Title", UIPanelManager.MENU_DIRECTION.Backwards);
	}
	#endregion

	#region Buy Buttons
	private void BuyNut1Click()
	{
		BuyNuts("nutspackage01");
	}

	private void BuyNut2Click()
	{
		BuyNuts("nutspackage02");
	}

	private void BuyNut3Click()
	{
		BuyNuts("nutspackage03");
	}

	private void BuyNut4Click()
	{
		BuyNuts("nutspackage04");
	}

	/// <summary>
	/// Static, so it can be called without a store instance. It does nothing unless nuts can be
	/// bought. It only starts the Android purchase for the given product id and logs a Try event;
	/// the result is handled outside this method. When in-app purchase is unavailable, a
	/// purchase-failed popup is queued instead.
	/// </summary>
	public static void BuyNuts(string id)
	{
		if (Constants.CanBuyNuts == true)
		{
			GameManager.FX_ButtonForward.Play();

			if (GameManager.CanDoIAP == true)
			{
				IABAndroid.purchaseProduct(id);
				GameManager.LogEvent("Store_" + ItemType.Nut.ToString(), "Nuts", "Try", id, 1);
			}
			else
			{
				GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.PurchaseFailedTitle),
																	Strings.Get(StringsKeys.PurchaseFailedContent),
																	StringsKeys.Ok, delegate { },
																	delegate { }));
			}
		}
	}

	public void UpgradeMagnetClick()
	{
		// The CanOfferMagnet preference is set and saved before the price check, so it is recorded
		// whatever the outcome.
		PlayerPrefs.SetInt(PlayerPrefsKeys.CanOfferMagnet.ToString(), 1);
		PlayerPrefs.Save();

		// When the skill has no price, no upgrade is bought and only the failure sound plays.
		if (GameManager.SkillsManager[SkillType.MagnetArea].Price.HasValue)
		{
			int price = GameManager.SkillsManager[SkillType.MagnetArea].Price.Value;
			// A magnet point is added and the labels refreshed only when Use reports that the nuts
			// were spent.
			if (GameManager.ItemsManager[ItemType.Nut].Use(price) == true)
			{
				GameManager.SkillsManager[SkillType.MagnetArea].AddPoint();

				GameManager.FX_Purchase.Play();
				RefreshValues();

				Google.analytics.logEvent("Store_" + SkillType.MagnetArea.ToString(), "Buy", "Success");
				// After AddPoint, Points is the level just bought, so going from 2 to 3 logs Buy3.
				Google.analytics.logEvent("Store_" + SkillType.MagnetArea.ToString(), "Buy" + GameManager.SkillsManager[SkillType.MagnetArea].Points, "Success");
			}
			else
			{
				GameManager.FX_PurchaseFail.Play();

				// The Free choice opens the offer wall through FreeNutsClick.
				GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.InsufficientNutsTitle),
																	Strings.Get(StringsKeys.InsufficientNutsContent),
																	StringsKeys.No, delegate { },
																	StringsKeys.Free, FreeNutsClick,
																	StringsKeys.Buy, delegate { },
																	delegate { }));

				Google.analytics.logEvent("Store_" + SkillType.MagnetArea.ToString(), "Buy", "Fail");
				// Points + 1 names the level that was attempted, so failing at 2 points logs Buy3,
				// the same label a success would log.
				Google.analytics.logEvent("Store_" + SkillType.MagnetArea.ToString(), "Buy" + (GameManager.SkillsManager[SkillType.MagnetArea].Points + 1), "Fail");
			}
		}
		else
		{
			GameManager.FX_PurchaseFail.Play();
		}
	}

	/// <summary>
	/// Buys bundle i of an item with nuts. Quantity and price are read from the parallel Quantities
	/// and Prices lists at the same index, so i must be valid for both. For example, a bundle of 5
	/// priced 100 spends 100 nuts and adds 5 of the item, but only if Use succeeds.
	/// </summary>
	private void BuyItem(ItemType itemType, int i)
	{
		int quantity = GameManager.ItemsManager[itemType].Quantities[i];
		// The cast to int drops any fractional part of the price.
		int price = (int)GameManager.ItemsManager[itemType].Prices[i];

		if (GameManager.ItemsManager[ItemType.Nut].Use(price) == true)
		{
			GameManager.ItemsManager[itemType].Add(quantity);

			GameManager.FX_Purchase.Play();
			RefreshValues();

			Google.analytics.logEvent("Store_" + itemType.ToString(), "Buy", "Success");
			Google.analytics.logEvent("Store_" + itemType.ToString(), "Buy", "Success");
		}
		else
		{
			GameManager.FX_PurchaseFail.Play();

			// The popup includes a Buy choice only when nuts can be bought; otherwise it offers
			// just No and Free.
			if (Constants.CanBuyNuts)
			{
				GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.InsufficientNutsTitle),
														Strings.Get(StringsKeys.InsufficientNutsContent),
														StringsKeys.No, delegate { },
														StringsKeys.Free, FreeNutsClick,
														StringsKeys.Buy, delegate { },
														delegate { }));
			}
			else
			{
				GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.InsufficientNutsTitle),
													Strings.Get(StringsKeys.InsufficientNutsContent),
													StringsKeys.No, delegate { },
													StringsKeys.Free, FreeNutsClick,
													delegate { }));
			}

			Google.analytics.logEvent("Store_" + itemType.ToString(), "Buy", "Fail");
		}
	}

	/// <summary>
	/// Bundle indices are 0-based and match the panels RefreshValues labels from Bundle01 onward,
	/// so index 1 is Bundle02Panel.
	/// </summary>
	public void BuyShield1Click()
	{
		BuyItem(ItemType.Shield, 0);
	}

	public void BuyShield2Click()
	{
		BuyItem(ItemType.Shield, 1);
	}

	public void BuyShield3Click()
	{
		BuyItem(ItemType.Shield, 2);
	}

	public void BuyCheckpoint1Click()
	{
		BuyItem(ItemType.Checkpoint, 0);
	}

	public void BuyCheckpoint2Click()
	{
		BuyItem(ItemType.Checkpoint, 1);
	}

	public void BuyCheckpoint3Click()
	{
		BuyItem(ItemType.Checkpoint, 2);
	}

	public void BuySkip1Click()
	{
		BuyItem(ItemType.Skip, 0);
	}

	public void BuySkip2Click()
	{
		BuyItem(ItemType.Skip, 1);
	}

	public void BuySkip3Click()
	{
		BuyItem(ItemType.Skip, 2);
	}

	public void BuySkip4Click()
	{
		BuyItem(ItemType.Skip, 3);
	}

	/// <summary>
	/// Called by the free nuts button and by the Free choice in the insufficient-nuts popups; logs
	/// the request, then opens the offer wall.
	/// </summary>
	public void FreeNutsClick()
	{
		GameManager.FX_ButtonForward.Play();

		Google.analytics.logEvent("TapJoy", "OfferWall", "Show");
		TapjoyPlugin.ShowOffers();
	}

	/// <summary>
	/// Logs the banner tap separately, then does the same as FreeNutsClick.
	/// </summary>
	public void FreeNutsBannerClick()
	{
		Google.analytics.logEvent("Store_" + ItemType.Nut.ToString(), "FreeNutsBanner", "Click");

		FreeNutsClick();
	}
	#endregion
}

/// <summary>
/// Sits on a store scroll list and finds the SpriteManager and Script children of its grandparent
/// in Start.
/// </summary>
public class StoreScriptSlider : MonoBehaviour
{
	private SpriteManager _spriteManager;
	private StoreScript _script;
	private bool _firstOnEnable = true;

	private void Start()
	{
		_spriteManager = transform.parent.parent.FindChild("SpriteManager").GetComponent<SpriteManager>();
		_script = transform.parent.parent.FindChild("Script").GetComponent<StoreScript>();
	}

	private void Update()
	{
		// Resets the viewable width to ScreenWidth every frame while keeping the current height.
		UIScrollList scrollList = GetComponent<UIScrollList>();
		scrollList.viewableArea = new Vector2(GameManager.ScreenWidth, scrollList.viewableArea.y);
	}

	private void OnEnable()
	{
		// Unity calls OnEnable before Start, so the first enable returns before _spriteManager and
		// _script are set; registration happens only on later enables.
		if (_firstOnEnable)
		{
			_firstOnEnable = false;

			return;
		}

		Transform mover = transform.FindChild("Mover");

		PackedSprite[] packedSprites = mover.GetComponentsInChildren<PackedSprite>();
		foreach (PackedSprite packedSprite in packedSprites)
		{
			// The Managed check keeps an item from being added to the sprite manager a second time
			// when the list is enabled again.
			if (packedSprite.Managed == false)
			{
				packedSprite.Managed = true;
				packedSprite.manager = _spriteManager;
				_spriteManager.AddSprite(packedSprite);
			}
		}

		UIButton[] uiButtons = mover.GetComponentsInChildren<UIButton>();
		foreach (UIButton uiButton in uiButtons)
		{
			if (uiButton.Managed == false)
			{
				uiButton.Managed = true;
				uiButton.manager = _spriteManager;
				_spriteManager.AddSprite(uiButton);
				// Points the button at StoreScript as the object whose method it invokes, where
				// handlers such as BuyShield1Click are defined.
				uiButton.scriptWithMethodToInvoke = _script;
			}
		}
	}
}
