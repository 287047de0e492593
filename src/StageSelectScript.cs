/*
 * Runs the stage-select panel for the current world. Escape returns to WorldSelect, and each later
 * enable redraws the 30 stage buttons from that world's level statistics. Stage buttons call
 * GoToStageNN, which passes a 0-based stage to GoToStage. An unlocked stage is loaded through the
 * loading scene, while a locked one opens a popup offering to spend skips, buy skips with nuts, or
 * buy nuts. The arrow handlers forward to Slider, which also wires the buttons to this script.
 */
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;
using System;

public class StageSelectScript : MonoBehaviour {

	private Slider _slider;
	/// <summary>
	/// The first OnEnable call returns without refreshing; only later enables redraw the buttons.
	/// </summary>
	private bool _firstOnEnable = true;
	/// <summary>
	/// While positive, counts down by frame time and Escape is ignored.
	/// </summary>
	private float _waitToBack = 0f;
	
	// Use this for initialization
	private void Start () {
		_slider = transform.parent.FindChild("ScrollList").GetComponent<Slider>();
	}
	
	// Update is called once per frame
	private void Update () {
		if(_waitToBack > 0f) 
			_waitToBack -= Time.deltaTime;
		else
		if(Input.GetKey(KeyCode.Escape))
		{
			if(GameManager.CanBack)
			{
				GameManager.PanelManager.BringIn("WorldSelect", UIPanelManager.MENU_DIRECTION.Backwards);
				GameManager.FX_ButtonBackward.Play();
			}
		}
	}
	
	public void OnEnable()
	{
		if(_firstOnEnable)
		{
			_firstOnEnable = false;
			return ;
		}
        for(var i = 1; i <= 30; i++)
        {
            // Pads to two digits so the name matches the button objects: 7 gives StageButton07,
            // and 12 gives StageButton12.
            var stageNumber = ((i.ToString().Length == 1) ? "0" : string.Empty) + i.ToString();
            var trophy = GameObject.Find("StageButton" + stageNumber).transform.FindChild("Trophy").GetComponent<PackedSprite>();
            var goldenA = GameObject.Find("StageButton" + stageNumber).transform.FindChild("StageGoldenNut01").GetComponent<PackedSprite>();
            var goldenB = GameObject.Find("StageButton" + stageNumber).transform.FindChild("StageGoldenNut02").GetComponent<PackedSprite>();
            var goldenC = GameObject.Find("StageButton" + stageNumber).transform.FindChild("StageGoldenNut03").GetComponent<PackedSprite>();
            var locker = GameObject.Find("StageButton" + stageNumber).transform.FindChild("Locker").GetComponent<PackedSprite>();
            var sText = GameObject.Find("StageButton" + stageNumber).transform.FindChild("LevelLabel").GetComponent<SpriteText>();

			// Level statistics are indexed from 1 here, matching the number in the button name.
			var ls = GameManager.LevelManager.LevelStatistics[GameManager.LevelManager.WorldId][i];
			
            // Unlocked stages show the trophy and golden nut icons and hide the locker by setting
            // its alpha to 0; the label ends up black.
            if (ls.IsUnlocked)
            {
                trophy.Color = new Color(1, 1, 1, 1);
                goldenA.Color = new Color(1, 1, 1, 1);
                goldenB.Color = new Color(1, 1, 1, 1);
                goldenC.Color = new Color(1, 1, 1, 1);
                locker.Color = new Color(1, 1, 1, 0);
                sText.Color = new Color(0, 0, 1, 1);
				
				var trophyType = ls.Trophy;
				trophy.Color = new Color(1, 1, 1, 1);
				
                switch(trophyType)
                {
                    // With no trophy, the icon is made fully transparent.
                    case TrophyType.None:
                        trophy.PlayAnim("none");
						trophy.Color = new Color(1, 1, 1, 0);
                        break;
                    case TrophyType.Bronze:
                        trophy.PlayAnim("bronze");
                        break;
                    case TrophyType.Silver:
                        trophy.PlayAnim("silver");
                        break;
                    case TrophyType.Gold:
                        trophy.PlayAnim("gold");
                        break;
                    case TrophyType.Diamond:
                        trophy.PlayAnim("diamond");
                        break;
                }
                goldenA.PlayAnim(ls.GoldenNutA ? "on" : "off");
                goldenB.PlayAnim(ls.GoldenNutB ? "on" : "off");
                goldenC.PlayAnim(ls.GoldenNutC ? "on" : "off");
                sText.Color = new Color(0, 0, 0, 1);
            }
            else
            {
                // Locked stages hide every icon and the label, and show only the locker.
                trophy.Color = new Color(1, 1, 1, 0);
                goldenA.Color = new Color(1, 1, 1, 0);
                goldenB.Color = new Color(1, 1, 1, 0);
                goldenC.Color = new Color(1, 1, 1, 0);
                locker.Color = new Color(1, 1, 1, 1);
                sText.Color = new Color(0, 0, 1, 0);
            }
        }
		
		Google.analytics.logPageView("LevelSelect_" + GameManager.LevelManager.WorldId);
    }

	private void GoToStage(int stage)
	{
		GameManager.FX_ButtonForward.Play();
		
		// stage is 0-based, so stage + 1 reaches the same 1-based statistics entry that the button
		// shows.
		if(GameManager.LevelManager.LevelStatistics[GameManager.LevelManager.WorldId][(stage+1)].IsUnlocked)
		{
			// SelectedLevel keeps the 0-based stage, and the GoTo preference is saved before the
			// loading scene is opened.
			GameManager.LevelManager.SelectedLevel = stage;
			GameManager.DestroyAll();
			PlayerPrefs.SetString(PlayerPrefsKeys.GoTo.ToString(), "gameplay");
			PlayerPrefs.Save();
			Application.LoadLevel("loading");
		}
		else
		{
			// Get number of levels to skip
			int skips = 0;
			// Counts the locked entries from this stage down to index 1. Example: stage 4 (button
			// 05) with entries 5 and 4 locked gives skips = 2.
			for(int i = stage + 1; i > 0; i--)
				if(!GameManager.LevelManager.LevelStatistics[GameManager.LevelManager.WorldId][i].IsUnlocked)
					skips++;
			
			var sb = new StringBuilder();
			sb.AppendLine(string.Format(Strings.Get(StringsKeys.LevelUnlockContent), stage, skips));
			
			System.Action action = null;
			var skipItem = GameManager.ItemsManager[ItemType.Skip];
			var quantitySkips = skipItem.Quantity;
			// With enough skips on hand, the Yes action spends one skip per entry. It marks
			// entries Skipped from index stage downward, stops early if a Use call fails, and then
			// calls OnEnable to redraw the buttons.
			if(quantitySkips >= skips)
			{
				sb.AppendLine(string.Format(Strings.Get(StringsKeys.LevelUnlockUseSkipsContent), skips));
				action = delegate() {
					GameManager.FX_Achievement.Play();
					var skipsLeft = skips;
					var index = stage;
					while(skipsLeft > 0)
					{
						if(GameManager.ItemsManager[ItemType.Skip].Use(1))
						{
							GameManager.LevelManager.LevelStatistics[GameManager.LevelManager.WorldId][index].Skipped = true;
							skipsLeft--;
						}
						else
							break;
						index--;
					}
					OnEnable();
				};
			}
			else
			{
				// Without enough skips, this picks the first skip package that covers the
				// shortfall. Example: skips 3, owned 1 and package quantities 1, 3, 5 give index
				// 1.
				var index = 0;
				while(skipItem.Quantities[index] < skips - quantitySkips)
					index++;
				var nutItem = GameManager.ItemsManager[ItemType.Nut];
				// If the nuts cover that package, Yes spends them, adds the skips and calls
				// GoToStage again, which now finds enough skips and shows the spending popup.
				if(skipItem.Prices[index] <= nutItem.Quantity)
				{
					sb.AppendLine(string.Format(Strings.Get(StringsKeys.NotEnoughSkipsContent), skipItem.Quantities[index], skipItem.Prices[index], nutItem.Quantity));
					action = delegate() {
						if(nutItem.Use((int)skipItem.Prices[index]))
						{
							skipItem.Add(skipItem.Quantities[index]);
							GameManager.FX_Purchase.Play();
							GoToStage(stage);
						}
					};
				}
				else
				{
                    // When nuts can't be bought, only an Ok popup with the message is shown, and
                    // the method returns before the Yes/No popup.
                    if (!Constants.CanBuyNuts)
                    {
                        GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.LevelUnlockTitle), sb.ToString(), StringsKeys.Ok,
                            delegate()
                            {
                                GameManager.FX_ButtonForward.Play();
                            },
                            delegate()
                            {
                            }));
                        return;
                    }
					var price = 0;
					// These are the nuts still missing for the skip package. Example: a price of
					// 50 with 20 owned gives 30, and the first nut package of at least 30 is
					// offered.
					price = (int)skipItem.Prices[index] - nutItem.Quantity;
					var buyPackage = -1;
					for(int packageIndex = 0; packageIndex < nutItem.Quantities.Count; packageIndex++)
					if(nutItem.Quantities[packageIndex] >= price)
					{
						buyPackage = packageIndex;
						break;
					}
					// No package is large enough, so no popup is shown.
					if(buyPackage == -1) return ;
					sb.AppendLine(string.Format(Strings.Get(StringsKeys.NotEnoughSkipsContent2), nutItem.Quantities[buyPackage], nutItem.Prices[buyPackage]));
					action = delegate() {
						
						// Turns the 0-based package index into the 1-based number in the product
						// id; numbers above 4 buy nothing.
						buyPackage++;
						GameManager.FX_ButtonForward.Play();
						switch(buyPackage)
						{
						case 1:
							StoreScript.BuyNuts("nutspackage01");
							break;
						case 2:
							StoreScript.BuyNuts("nutspackage02");
							break;
						case 3:
							StoreScript.BuyNuts("nutspackage03");
							break;
						case 4:
							StoreScript.BuyNuts("nutspackage04");
							break;
						default:
							return ;
						}
					};
				}
			}
			// No only plays a sound, while Yes runs the action built above.
			GameManager.PopupScript.EnqueueShow(new PopupItem(Strings.Get(StringsKeys.LevelUnlockTitle), sb.ToString(), StringsKeys.No,
				delegate() {
					GameManager.FX_ButtonForward.Play();
				},
				StringsKeys.Yes,
				action,
				delegate() {
			}));
		}
	}

	/// <summary>
	/// Each GoToStageNN handler maps the 1-based number in its name to the 0-based stage that
	/// GoToStage expects.
	/// </summary>
	public void GoToStage01()
	{
		GoToStage(0);
	}	

	public void GoToStage02()
	{
		GoToStage(1);
	}

	public void GoToStage03()
	{
		GoToStage(2);
	}	

	public void GoToStage04()
	{
		GoToStage(3);
	}

	public void GoToStage05()
	{
		GoToStage(4);
	}
	
	public void GoToStage06()
	{
		GoToStage(5);
	}	

	public void GoToStage07()
	{
		GoToStage(6);
	}

	public void GoToStage08()
	{
		GoToStage(7);
	}
	
	public void GoToStage09()
	{
		GoToStage(8);
	}	

	public void GoToStage10()
	{
		GoToStage(9);
	}

	public void GoToStage11()
	{
		GoToStage(10);
	}
		
	public void GoToStage12()
	{
		GoToStage(11);
	}	

	public void GoToStage13()
	{
		GoToStage(12);
	}

	public void GoToStage14()
	{
		GoToStage(13);
	}
		
	public void GoToStage15()
	{
		GoToStage(14);
	}	

	public void GoToStage16()
	{
		GoToStage(15);
	}

	public void GoToStage17()
	{
		GoToStage(16);
	}
	
	public void GoToStage18()
	{
		GoToStage(17);
	}	

	public void GoToStage19()
	{
		GoToStage(18);
	}

	public void GoToStage20()
	{
		GoToStage(19);
	}
		
	public void GoToStage21()
	{
		GoToStage(20);
	}	

	public void GoToStage22()
	{
		GoToStage(21);
	}

	public void GoToStage23()
	{
		GoToStage(22);
	}
	
	public void GoToStage24()
	{
		GoToStage(23);
	}	

	public void GoToStage25()
	{
		GoToStage(24);
	}

	public void GoToStage26()
	{
		GoToStage(25);
	}
		
	public void GoToStage27()
	{
		GoToStage(26);
	}	

	public void GoToStage28()
	{
		GoToStage(27);
	}

	public void GoToStage29()
	{
		GoToStage(28);
	}
	
	public void GoToStage30()
	{
		GoToStage(29);
	}	
	
	/// <summary>
	/// Slider ignores the step while a move is running, but the sound still plays.
	/// </summary>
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
	
	/// <summary>
	/// Makes the same panel change as Escape, without the CanBack check.
	/// </summary>
	private void BackClick()
	{
		GameManager.FX_ButtonBackward.Play();
		GameManager.PanelManager.BringIn("WorldSelect", UIPanelManager.MENU_DIRECTION.Backwards);
	}
}
