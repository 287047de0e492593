/*
 * Runs the title menu. One Update after each enable it restores the saved mute setting on the
 * sound toggle and logs a page view. It asks for confirmation before quitting on Escape, and its
 * buttons bring in other panels.
 */
using System;
using UnityEngine;

public class TitleScript : MonoBehaviour
{
	private float _waitToBack;
	private bool _logPageViewNextUpdate = false, _setSoundNextUpdate = false;

	UIStateToggleBtn SoundButton { get; set; }

	#region Init
	private void Start()
	{
		Destroy(GameObject.Find("ResetButton").gameObject);

		if (Strings.MyLanguage.Value == SystemLanguage.Portuguese)
		{
			GameObject.Find("Logo").GetComponent<PackedSprite>().PlayAnim("pt");
		}
	}

	private void OnEnable()
	{
		// Escape is ignored for 0.2 seconds after each enable, and the sound setup and page view
		// wait for the next Update.
		_waitToBack = 0.2f;
		_setSoundNextUpdate = true;
		_logPageViewNextUpdate = true;
	}

	private void SetSound()
	{
		if (SoundButton == null)
		{
			SoundButton = transform.parent.FindChild("SoundButton").GetComponent<UIStateToggleBtn>();
		}

		// A missing key reads as 0, so sound stays on until the player mutes it.
		bool isMute = PlayerPrefs.GetInt(PlayerPrefsKeys.IsMute.ToString(), 0) == 1;

		if (isMute == false)
		{
			SoundButton.SetToggleState("on");
			AudioListener.volume = 1;
		}
		else
		{
			SoundButton.SetToggleState("off");
			AudioListener.volume = 0;
		}
	}
	#endregion

	#region Update
	private void Update()
	{
		if (_logPageViewNextUpdate)
		{
			Google.analytics.logPageView("Title");
			_logPageViewNextUpdate = false;
		}

		if (_setSoundNextUpdate)
		{
			_setSoundNextUpdate = false;
			SetSound();
		}

		if (_waitToBack > 0)
		{
			_waitToBack -= Time.deltaTime;
		}
		else if (Input.GetKey(KeyCode.Escape) && GameManager.CanBack)
		{
			// The yes action only sets the flag; closedAction quits when the popup closes with the
			// flag set.
			Action yesAction = () =>
			{
				GameManager.QuitWhenClose = true;
			};
			Action closedAction = () =>
			{
				if (GameManager.QuitWhenClose)
				{
					Application.Quit();
				}
			};

			GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.PlayTomorrowTitle),
																Strings.Get(StringsKeys.PlayTomorrowContent),
																StringsKeys.No, delegate { },
																StringsKeys.Free, null,
																StringsKeys.Yes, yesAction, closedAction));
		}
	}
	#endregion

	#region Buttons
	public void MoreGamesClick()
	{
		GameManager.FX_ButtonForward.Play();

		Application.OpenURL("market://search?q=pub:\"Example Game Studio\"");
		Google.analytics.logEvent("Title", "MoreGames", "Show");
	}

	public void SoundClick()
	{
		// The toggle's current state name decides the saved value: on stores 0 with full volume,
		// off stores 1 with silence, and any other state changes nothing.
		if (SoundButton.StateName == "on")
		{
			PlayerPrefs.SetInt(PlayerPrefsKeys.IsMute.ToString(), 0);
			PlayerPrefs.Save();
			AudioListener.volume = 1;
		}
		else if (SoundButton.StateName == "off")
		{
			PlayerPrefs.SetInt(PlayerPrefsKeys.IsMute.ToString(), 1);
			PlayerPrefs.Save();
			AudioListener.volume = 0;
		}
	}

	private void CreditsClick()
	{
		GameManager.FX_ButtonForward.Play();

		GameManager.PanelManager.BringIn("Credits", UIPanelManager.MENU_DIRECTION.Forwards);
	}

	private void StoreClick()
	{
		GameManager.FX_ButtonForward.Play();
		GameManager.PanelManager.BringIn("Store", UIPanelManager.MENU_DIRECTION.Forwards);
	}

	private void PlayClick()
	{
		// While IsPirated is set the tap does nothing, not even the button sound.
		if (GameManager.IsPirated == true)
		{
			return;
		}

		GameManager.FX_ButtonForward.Play();

		GameManager.PanelManager.BringIn("WorldSelect", UIPanelManager.MENU_DIRECTION.Forwards);
	}

	private void ResetClick()
	{
	}
	#endregion
}
