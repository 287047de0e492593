/*
 * Runs the level-clear screen's tally. Start caches the labels and sprites under the parent's
 * LeftPanel and RightPanel, hooks the two effect sprites so they hide when their "effect"
 * animation ends, and deactivates the panel. Each later activation resets the display to saved
 * bests and sets _state to 1. Update then advances one state per phase: it counts up agility, nuts
 * and efficiency into a running total, checks that total against the score, marks a new best,
 * shows golden nuts and counts up the clock. The trophy only ever upgrades, and each activation
 * allows one Twitter and one Facebook post.
 */
using System;
using UnityEngine;
using FrozenFramework;

public partial class LevelClearScript : MonoBehaviour
{
    private const int Step = 4;

    /// <summary>
    /// Set to true in OnEnable and cleared on the first post, so each showing of the screen allows
    /// at most one post per network.
    /// </summary>
    private bool _canDoTwitter;
    private bool _canDoFacebook;

    /// <summary>
    /// OnEnable runs before Start on the first activation, when the cached references are still
    /// unassigned, so that call returns early and does nothing else.
    /// </summary>
    private bool _isFirstEnable = true;
    
    private SpriteText _nutsLabel;
    private SpriteText _timeLabel;
    private SpriteText _platformsLabel;
    private SpriteText _totalLabel;
    private SpriteText _bestTotalLabel;
    private SpriteText _clockLabel;
    private SpriteText _bestClockLabel;

    private PackedSprite _goldenNutA;
    private PackedSprite _goldenNutB;
    private PackedSprite _goldenNutC;

    private PackedSprite _trophy;
    private PackedSprite _clockEffect;
    private PackedSprite _totalScoreEffect;

    /// <summary>
    /// Highest trophy shown since the last OnEnable; SetTrophy only plays an animation when a
    /// higher one is reached.
    /// </summary>
    private TrophyType _myTrophy;

    /// <summary>
    /// Value counted so far in the current phase; it is reset to 0 when each phase ends.
    /// </summary>
    private int _temp;
    /// <summary>
    /// Running sum of the three counting phases; by state 4 it must equal the score's total.
    /// </summary>
    private int _tempTotal;
    /// <summary>
    /// 0 idle, 1 agility, 2 nuts, 3 efficiency, 4 total check, 5 golden nuts, 6 clock.
    /// </summary>
    private int _state;

    /// <summary>
    /// Static, so the count is shared by all instances and kept across screen instances; it grows
    /// by one on each OnEnable that is not the first.
    /// </summary>
    private static int PlayedTimes { get; set; }

    private void Start()
    {
        // Registers this instance with GameManager, which the buttons and other scripts reach it
        // through.
        GameManager.LevelClearScript = this;
        // Every lookup relies on fixed child names under the parent; if a name is absent,
        // FindChild returns null and the chained call throws.
        _nutsLabel = transform.parent
                   .FindChild("LeftPanel")
                   .FindChild("NutsLabel")
                   .GetComponent<SpriteText>();

        _timeLabel = transform.parent
                   .FindChild("LeftPanel")
                   .FindChild("TimeLabel")
                   .GetComponent<SpriteText>();

        _platformsLabel = transform.parent
                   .FindChild("LeftPanel")
                   .FindChild("PlatformsLabel")
                   .GetComponent<SpriteText>();

        _totalLabel = transform.parent
                   .FindChild("LeftPanel")
                   .FindChild("TotalLabel")
                   .GetComponent<SpriteText>();

        _bestTotalLabel = transform.parent
                   .FindChild("LeftPanel")
                   .FindChild("BestTotalLabel")
                   .GetComponent<SpriteText>();

        _clockLabel = transform.parent
                   .FindChild("RightPanel")
                   .FindChild("ClockLabel")
                   .GetComponent<SpriteText>();

        _bestClockLabel = transform.parent
                   .FindChild("RightPanel")
                   .FindChild("BestClockLabel")
                   .GetComponent<SpriteText>();

        _goldenNutA = transform.parent
                    .FindChild("RightPanel")
                    .FindChild("GoldenNutA")
                    .GetComponent<PackedSprite>();

        _goldenNutB = transform.parent
                    .FindChild("RightPanel")
                    .FindChild("GoldenNutB")
                    .GetComponent<PackedSprite>();

        _goldenNutC = transform.parent
                    .FindChild("RightPanel")
                    .FindChild("GoldenNutC")
                    .GetComponent<PackedSprite>();

        _trophy = transform.parent
                    .FindChild("RightPanel")
                    .FindChild("Trophy")
                    .GetComponent<PackedSprite>();

        _clockEffect = transform.parent
                    .FindChild("RightPanel")
                    .FindChild("ClockEffect")
                    .GetComponent<PackedSprite>();
        // Without this callback, the effect sprite would stay visible on its last frame after
        // playing.
        _clockEffect.SetAnimCompleteDelegate(EffectClockAnimComplete);

        _totalScoreEffect = transform.parent
            .FindChild("LeftPanel")
            .FindChild("TotalScoreEffect")
            .GetComponent<PackedSprite>();
        _totalScoreEffect.SetAnimCompleteDelegate(EffectScoreAnimComplete);

        // The panel stays inactive until Show reactivates it, and that reactivation fires
        // OnEnable, which starts the tally.
        transform.parent.gameObject.SetActiveRecursively(false);
    }

    private void EffectClockAnimComplete(SpriteBase sprite)
    {
        // Checks the animation name so that only the end of "effect" hides the sprite.
        if (_clockEffect.GetCurAnim().name == "effect")
        {
            _clockEffect.Hide(true);
        }
    }

    private void EffectScoreAnimComplete(SpriteBase sprite)
    {
        if (_totalScoreEffect.GetCurAnim().name == "effect")
        {
            _totalScoreEffect.Hide(true);
        }
    }

    public void Show()
    {
        // Activating the hierarchy triggers OnEnable, which resets the counters and sets _state to
        // 1; the position is then moved to the origin to bring the panel into view.
        transform.parent.gameObject.SetActiveRecursively(true);
        transform.parent.position = Vector3.zero;
    }

    public void Hide()
    {
        transform.parent.gameObject.SetActiveRecursively(false);
    }

    
    private void Update()
    {
        const float POINTS_PER_SECOND = 200;

        // Counts at 200 points per second. At 60 fps, deltaTime is about 0.0167, giving 3.33,
        // which truncates to 3 per frame.
        var increment = (int)(POINTS_PER_SECOND * Time.deltaTime);
        // Forces a step of at least 1, so the tally still moves when deltaTime is 0 or tiny. For
        // example, 0.004 s gives 0.8, which truncates to 0 and is raised to 1.
        if (increment == 0)
        {
            increment = 1;
        }



        switch (_state)
        {
                // Waiting
            case 0:
                break;

                // TimeSpent Scoring
            case 1:

                // Both counters advance together. On overshoot, the surplus is removed from the
                // total: with CurrentAgility 100, _temp 98 and a step of 3, _temp reaches 101, so
                // 1 is subtracted and _temp is clamped to 100.
                _temp += increment;
                _tempTotal += increment;
                if (_temp >= GameManager.Score.CurrentAgility)
                {
                    _tempTotal -= (_temp - GameManager.Score.CurrentAgility);
                    _temp        = GameManager.Score.CurrentAgility;
                    _state       = 2;
                    // Writes the exact final value before _temp is reset for the next phase.
                    _timeLabel.Text = _temp.ToString();
                    _temp        = 0;
                }
                else
                {
                    _timeLabel.Text = _temp.ToString();
                }
                break;

                // Nuts Scoring
            case 2:

                // Same count-and-clamp pattern as the agility phase, targeting CurrentNuts and
                // writing to the nuts label.
                _temp += increment;
                _tempTotal += increment;
                if (_temp >= GameManager.Score.CurrentNuts)
                {
                    _tempTotal -= (_temp - GameManager.Score.CurrentNuts);
                    _temp        = GameManager.Score.CurrentNuts;
                    _state       = 3;
                    _nutsLabel.Text = _temp.ToString();
                    _temp        = 0;
                }
                else
                {
                    _nutsLabel.Text = _temp.ToString();
                }

                break;

                // Efficiency
            case 3:

                // Same pattern again, targeting CurrentEfficiency and shown on the platforms
                // label.
                _temp += increment;
                _tempTotal += increment;
                if (_temp >= GameManager.Score.CurrentEfficiency)
                {
                    _tempTotal -= (_temp - GameManager.Score.CurrentEfficiency);
                    _temp          = GameManager.Score.CurrentEfficiency;
                    _state         = 4;
                    _platformsLabel.Text = _temp.ToString();
                    _temp          = 0;
                }
                else
                {
                    _platformsLabel.Text = _temp.ToString();
                }
                break;
                
                // Total Score
            case 4:
                // After the three clamped phases, _tempTotal equals agility plus nuts plus
                // efficiency, and this requires that sum to equal CurrentTotalscore. The throw
                // comes before _state changes, so a mismatch repeats on every frame.
                if (GameManager.Score.CurrentTotalscore != _tempTotal)
                {
                    throw new Exception("alguma coisa errada");
                }

                // Only a strictly higher total counts as a new best. The best label then shows the
                // current total, and the record sound and effect play.
                if (GameManager.Score.CurrentTotalscore > GameManager.Score.SavedTotalscore)
                {
                    _bestTotalLabel.Text = "(" + GameManager.Score.CurrentTotalscore + ")";
                    GameManager.FX_Record_Points.PlayFX();
                    _totalScoreEffect.Hide(false);
                    _totalScoreEffect.PlayAnim("effect");
                }

                // _temp is zeroed so the clock phase starts counting from 0 milliseconds.
                _state = 5;
                _temp = 0;
                break;

                // Golden Nuts
            case 5:
                // Replaces the saved golden-nut flags shown in OnEnable with this run's level
                // statistics.
                _goldenNutA.PlayAnim(GameManager.LevelManager.LevelStatistic.GoldenNutA ? "on" : "off");
                _goldenNutB.PlayAnim(GameManager.LevelManager.LevelStatistic.GoldenNutB ? "on" : "off");
                _goldenNutC.PlayAnim(GameManager.LevelManager.LevelStatistic.GoldenNutC ? "on" : "off");
                _state = 6;
                break;

                // Relogio
            case 6:
                // Counts milliseconds at 60 times the point step. At 3 per frame and 60 fps, that
                // is 180 ms per frame, or about 10.8 s of clock per real second.
                _temp += increment * 60;
                // TimeSpent is in seconds, so it is multiplied by 1000 to compare in milliseconds.
                if (_temp >= GameManager.Score.TimeSpent*1000)
                {
                    // Snaps to the rounded final time and sets _state to 0, so later frames do
                    // nothing in the switch.
                    _temp   = Mathf.RoundToInt( GameManager.Score.TimeSpent*1000 );
                    _state  = 0;

                    // TimeSpan.ToString gives "hh:mm:ss" or "hh:mm:ss.fffffff". Dropping the first
                    // three characters removes the hours, the result is cut to 8 characters, and
                    // whole seconds get ".00". For example, 83450 ms becomes "01:23.45" and 83000
                    // ms becomes "01:23.00".
                    var timespan = TimeSpan.FromMilliseconds (_temp).ToString();
                    timespan = timespan.Substring (3);
                    timespan = timespan.Length > 8 ? timespan.Substring (0, 8) : timespan;
                    timespan = timespan.Length == 5 ? timespan + ".00" : timespan;

                    _clockLabel.Text = timespan ;

                    // A saved clock of 0 means no earlier time exists, so any finish counts as a
                    // record in that case.
                    if (GameManager.Score.CurrentClock < GameManager.Score.SavedClock || GameManager.Score.SavedClock == 0)
                    {
                        timespan = TimeSpan.FromMilliseconds(GameManager.LevelManager.LevelStatistic.BestClock).ToString();
                        timespan = timespan.Substring(3);
                        timespan = timespan.Length > 8 ? timespan.Substring(0, 8) : timespan;
                        _bestClockLabel.Text = timespan.Length == 5 ? timespan + ".00" : timespan;
                        GameManager.FX_Record_Time.PlayFX();
                        _clockEffect.Hide(false);
                        _clockEffect.PlayAnim("effect");
                    }
                    _temp = 0;
                    // The count sound started in OnEnable stops once the clock is final.
                    GameManager.FX_Count.StopFX();
                }
                else
                {
                    var timespan = TimeSpan.FromMilliseconds(_temp).ToString();
                    timespan = timespan.Substring(3);
                    timespan = timespan.Length > 8 ? timespan.Substring(0, 8) : timespan;
                    timespan = timespan.Length == 5 ? timespan + ".00" : timespan;

                    _clockLabel.Text = timespan;
                }
                break;
        }



        // This covers the counting states and idle state 0. The total label follows the running
        // sum, and the trophy can upgrade as thresholds are crossed mid-count.
        if (_state <= 4)
        {
            _totalLabel.Text = _tempTotal.ToString();
            SetTrophy(_tempTotal);
        }
    }

    private void CallChartBoost()
    {
        // Shows a cached interstitial if one exists. The second check runs after the show, so a
        // new one is requested whenever none is cached.
        if (Constants.CanShowAds)
        {
            if (ChartBoostAndroid.hasCachedInterstitial())
            {
                ChartBoostAndroid.showInterstitial();
            }

            if (!ChartBoostAndroid.hasCachedInterstitial())
            {
                ChartBoostAndroid.cacheInterstitial();
            }
        }
    }

    private void CallTapJoy()
    {
        if (Constants.CanShowAds)
        {
            TapjoyPlugin.ShowFeaturedAppFullScreenAd();
        }
    }




    public void OnEnable()
    {
        // Skips only the very first enable; see _isFirstEnable.
        if (_isFirstEnable)
        {
            _isFirstEnable = false;
            return;
        }



        
        // Hides effects left visible by a previous showing.
        _totalScoreEffect.Hide(true);
        _clockEffect.Hide(true); 
        
        PlayedTimes++;
        ShowAds();

        // The HUD is deactivated while this screen is up.
        if (GameManager.HUD.gameObject.active)
        {
            GameManager.HUD.gameObject.SetActiveRecursively(false);
        }
        GameManager.FX_Count.PlayFX(.5f);

        
        // Sets _state to 1, which starts the tally on the next Update.
        _tempTotal = 0;
        _temp = 0;
        _state = 1;

        _nutsLabel.Text = "0";
        _platformsLabel.Text = "0";
        _timeLabel.Text = "0";
        _totalLabel.Text = "0";
        // Until a new best is found in state 4, the best label shows the saved total.
        _bestTotalLabel.Text = "(" + GameManager.Score.SavedTotalscore + ")";


        // Saved golden-nut flags are shown until state 5 switches to this run's results.
        _goldenNutA.PlayAnim(GameManager.Score.SavedGoldenNutA ? "on" : "off");
        _goldenNutB.PlayAnim(GameManager.Score.SavedGoldenNutB ? "on" : "off");
        _goldenNutC.PlayAnim(GameManager.Score.SavedGoldenNutC ? "on" : "off");

        // Zero formats as "00:00:00", then "00:00", then "00:00.00".
        var timespan = TimeSpan.FromSeconds (0).ToString();
        timespan = timespan.Substring (3);
        timespan = timespan.Length > 8 ? timespan.Substring (0, 8) : timespan;
        _clockLabel.Text = timespan.Length == 5 ? timespan + ".00" : timespan;


        // The best clock is formatted the same way as the running clock.
        timespan = TimeSpan.FromMilliseconds(GameManager.Score.SavedClock).ToString();
        timespan = timespan.Substring(3);
        timespan = timespan.Length > 8 ? timespan.Substring(0, 8) : timespan;
        _bestClockLabel.Text = timespan.Length == 5 ? timespan + ".00" : timespan;



        // Clears the trophy first so the saved total's trophy always plays. Later SetTrophy calls
        // during the count then only upgrade from it.
        _myTrophy = TrophyType.None;
        SetTrophy(GameManager.Score.SavedTotalscore);

        _canDoTwitter = true;
        _canDoFacebook = true;
    }

    /// <summary>
    /// Compares TrophyType values with "&gt;", so it depends on the enum's order, with None lowest.
    /// A result of None, or one no higher than the current trophy, leaves the sprite unchanged.
    /// </summary>
    private void SetTrophy(int score)
    {
        var potentialTrophy = GameManager.Trophy(score);

        if (potentialTrophy > _myTrophy)
        {
            _myTrophy = potentialTrophy;

            switch (potentialTrophy)
            {
                case TrophyType.Diamond:
                    _trophy.PlayAnim("diamond");
                    break;
                case TrophyType.Gold:
                    _trophy.PlayAnim("gold");
                    break;
                case TrophyType.Silver:
                    _trophy.PlayAnim("silver");
                    break;
                case TrophyType.Bronze:
                    _trophy.PlayAnim("bronze");
                    break;
            }
    }
    }
    /// <summary>
    /// Builds the post from this level's best total and best clock. The clock is written as
    /// minutes'seconds'', so 83450 ms gives "1'23''", and the level number is made 1-based with
    /// SelectedLevel + 1.
    /// </summary>
    private string SocialNetworkMessage
    {
        get
        {
            var totalScore = GameManager.LevelManager.LevelStatistic.BestTotalScore.ToString();

            var timespan = TimeSpan.FromMilliseconds(GameManager.LevelManager.LevelStatistic.BestClock);
            string time = timespan.Minutes + "'" + timespan.Seconds + "''";

            var message = string.Format(Strings.Get(StringsKeys.SocialNetworkStageClear), GameManager.LevelManager.WorldId, GameManager.LevelManager.SelectedLevel + 1, totalScore, time, Constants.DisplayName, Constants.Url);
            return message;
        }
    }
    /// <summary>
    /// Stops pooled objects and the count sound before leaving, then destroys the whole root
    /// hierarchy of this screen.
    /// </summary>
    public void MenuEvent()
    {
        GameManager.ReusableObjectsFactory.DeactivateAll();
        GameManager.FX_Count.StopFX();
        GameManager.GoToMenu();
        Destroy(transform.root.gameObject);
    }

    /// <summary>
    /// Stops gameplay music and the count sound, loads the next level, and deactivates the panel.
    /// </summary>
    public void NextEvent()
    {
        GameManager.MusicGamePlay.Stop();
        GameManager.FX_Count.StopFX();
        GameManager.LevelManager.NextLevel();
        Hide();
    }

    /// <summary>
    /// Resets the current level and hides the panel; the next Show starts a fresh tally.
    /// </summary>
    public void ReplayEvent()
    {
        GameManager.FX_Count.StopFX();
        GameManager.LevelManager.ResetLevel();
        Hide();
    }

    public void TwitterEvent()
    {
        if (_canDoTwitter)
        {
            _canDoTwitter = false;
            GameManager.FrozenTwitter.PostMessage(SocialNetworkMessage);
        }
    }

    public void FacebookEvent()
    {
        if (_canDoFacebook)
        {
            _canDoFacebook = false;
            GameManager.FrozenFacebook.PostMessage(SocialNetworkMessage);
        }
    }
}
