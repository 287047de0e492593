/*
 * Credits screen that handles back navigation, analytics and the social buttons; the first like
 * grants 25 Nut.
 */
using System;
using UnityEngine;
using FrozenFramework.AnalyticsTrackerManagement;
using FrozenFramework.Logging;

public class CreditsScript : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
	}

	private bool _firstOnEnable = true;
	void OnEnable()
	{
		// The first enable is skipped, so a page view is logged only when the screen is shown
		// again later.
		if (_firstOnEnable)
		{
			_firstOnEnable = false;
			return;
		}
		Google.analytics.logPageView("Credits");
	}
	
	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && GameManager.CanBack)
		{
			BackClick();
		}
	}
	
	public void BackClick()
	{
		GameManager.FX_ButtonBackward.Play();
		GameManager.PanelManager.BringIn("Title", UIPanelManager.MENU_DIRECTION.Backwards);
	}
	
	public void FacebookClick()
	{
		GameManager.FX_ButtonForward.Play();
		// A missing key reads as 0, so the reward path runs until the flag is stored as 1.
		var isLikingGaldaTro = PlayerPrefs.GetInt(PlayerPrefsKeys.IsLikingGaldaTro.ToString()) == 1;
		if(!isLikingGaldaTro)
		{
			GameManager.FrozenFacebook.Like();
			
			// Storing the flag and adding the 25 Nut happen together inside the action handed to
			// the popup.
			Action action = () =>
			{
				PlayerPrefs.SetInt(PlayerPrefsKeys.IsLikingGaldaTro.ToString(), 1);
				PlayerPrefs.Save();
				
				GameManager.ItemsManager[ItemType.Nut].Add(25);
				GameManager.FX_Achievement.Play();
			};
			var contentPopup = String.Format(Strings.Get(StringsKeys.YouReceivedNutsContent), 25);
			GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.YouReceivedNutsTitle), contentPopup, StringsKeys.Ok, () => {}, action));
		}
	}
	
	public void TwitterClick()
	{
		GameManager.FX_ButtonForward.Play();
		GameManager.FrozenTwitter.Follow();
	}
}
