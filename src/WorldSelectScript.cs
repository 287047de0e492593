using UnityEngine;

public class WorldSelectScript : MonoBehaviour
{
	private bool _firstOnEnable = true;
	private WorldSelectSlider _slider;
	private float _waitToBack;
	
	private void OnEnable()
	{
		_waitToBack = 0.2f;

		if (_firstOnEnable)
		{
			_firstOnEnable = false;
			return;
		}

		#if !UNITY_EDITOR
		Google.analytics.logPageView("WorldSelect");
		#endif
	}
	
	private void Start()
	{
		_slider = transform.parent.FindChild("ScrollList").GetComponent<WorldSelectSlider>();
	}

	private void Update()
	{
		if (_waitToBack > 0)
		{
			_waitToBack -= Time.deltaTime;
		}
		else if (Input.GetKey(KeyCode.Escape) && GameManager.CanBack)
		{
			GameManager.PanelManager.BringIn("Title", UIPanelManager.MENU_DIRECTION.Backwards);

			GameManager.FX_ButtonBackward.Play();
		}
	}
	
	public void RightClick()
	{
		_slider.GoToRight();

		GameManager.FX_ButtonForward.Play();
	}

	public void LeftClick()
	{
		_slider.GoToLeft();

		GameManager.FX_ButtonBackward.Play();
	}

	private void ShowLockedPopup(WorldStatistic worldStatistic)
	{
		int goldenNutsOwned = GameManager.ItemsManager[ItemType.GoldenNut].Quantity;
		int goldenNutsMissing = worldStatistic.GoldenNutsToUnlock - goldenNutsOwned;
		int neededNuts = goldenNutsMissing * 19;

		var sb = new System.Text.StringBuilder();
		sb.AppendLine(string.Format(Strings.Get(StringsKeys.WorldUnlockContent), goldenNutsMissing,
		                            Strings.Get(worldStatistic.Name).Replace("\n", " "), neededNuts));

		int nuts = GameManager.ItemsManager[ItemType.Nut].Quantity;
		if (neededNuts <= nuts)
		{
			sb.AppendLine(string.Format(Strings.Get(StringsKeys.WorldUnlockContent2), neededNuts, nuts));

			System.Action yes = () =>
            {
                GameManager.FX_Achievement.Play();
                if (GameManager.ItemsManager[ItemType.Nut].Use(neededNuts))
                {
                    worldStatistic.Unlock();
                    _slider.Refresh();
                }
			};
			GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.WorldUnlockTitle), sb.ToString(), StringsKeys.No, () =>
			{
                GameManager.FX_ButtonForward.Play();
			}, StringsKeys.Yes, yes, () => { }));
		}
		else
		{
			GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.WorldUnlockTitle), sb.ToString(), StringsKeys.Ok, () =>
            {
                GameManager.FX_ButtonForward.Play();
			}, () => { }));
		}
	}

	public void GoToWorld01()
	{
        WorldStatistic worldStatistic = GameManager.LevelManager.WorldStatistics[1];

        if (worldStatistic.IsUnlocked)
		{
            GameManager.FX_ButtonForward.Play();

            GameManager.LevelManager.WorldId = worldStatistic.Id;
            GameManager.LevelManager.SelectedPackage = worldStatistic.Package;
            GameManager.PanelManager.BringIn("StageSelect", UIPanelManager.MENU_DIRECTION.Forwards);
		}
    }

    public void GoToWorld01Rush()
    {
        WorldStatistic worldStatistic = GameManager.LevelManager.WorldStatistics[2];

        if (worldStatistic.IsUnlocked)
        {
            GameManager.FX_ButtonForward.Play();

            GameManager.LevelManager.WorldId = worldStatistic.Id;
            GameManager.LevelManager.SelectedPackage = worldStatistic.Package;
            GameManager.LevelManager.SelectedLevel = 0;
            GameManager.DestroyAll();

            PlayerPrefs.SetString(PlayerPrefsKeys.GoTo.ToString(), "gameplay");
            PlayerPrefs.Save();

            Application.LoadLevel("loading");
        }
        else
        {
            ShowLockedPopup(worldStatistic);
        }
    }

    public void GoToWorld02()
    {
        WorldStatistic worldStatistic = GameManager.LevelManager.WorldStatistics[3];
        if (GameManager.LevelManager.WorldStatistics[3].IsUnlocked)
		{
            GameManager.FX_ButtonForward.Play();

            GameManager.LevelManager.WorldId = 3;
            GameManager.LevelManager.SelectedPackage = 2;
            GameManager.PanelManager.BringIn("StageSelect", UIPanelManager.MENU_DIRECTION.Forwards);
		}
		else
		{
            ShowLockedPopup(worldStatistic);
		}
    }

    public void GoToWorld02Rush()
    {
        WorldStatistic worldStatistic = GameManager.LevelManager.WorldStatistics[4];

        if (worldStatistic.IsUnlocked)
        {
            GameManager.FX_ButtonForward.Play();

            GameManager.LevelManager.WorldId = worldStatistic.Id;
            GameManager.LevelManager.SelectedPackage = worldStatistic.Package;
            GameManager.LevelManager.SelectedLevel = 0;
            GameManager.DestroyAll();

            PlayerPrefs.SetString(PlayerPrefsKeys.GoTo.ToString(), "gameplay");
            PlayerPrefs.Save();

            Application.LoadLevel("loading");
        }
        else
        {
            ShowLockedPopup(worldStatistic);
        }
    }

	private void RateClick()
	{
        bool done = PlayerPrefs.GetInt(PlayerPrefsKeys.DoneRating.ToString(), 0) == 1;
        if (!done && Constants.CanShowRating)
		{
            System.Action yes = () => 
            { 
				PlayerPrefs.SetInt(PlayerPrefsKeys.DoneRating.ToString(), 1); 
				PlayerPrefs.Save(); 
				Application.OpenURL(Constants.RateUrl);
			};

			GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.AskRatingTitle), Strings.Get(StringsKeys.AskRatingContent), StringsKeys.No, () =>
			{
			}, StringsKeys.Yes, yes, () => { }));
		}
	}

	public void BackClick()
	{
		GameManager.FX_ButtonBackward.Play();
		GameManager.PanelManager.BringIn("Title", UIPanelManager.MENU_DIRECTION.Backwards);
	}
}
