/*
 * Performs one-time app startup from the first MenuScript to wake: it creates service objects from
 * the assigned prefabs and configures ChartBoost ads and Android billing. A static flag keeps
 * later MenuScript instances from repeating this. Each instance calls GameManager.GiveBonus on its
 * first Update, and resumes from pause call it too, except the first resume.
 */
using System;
using UnityEngine;

public class MenuScript : MonoBehaviour 
{
    #region public_variables
    /// <summary>
    /// Prefabs assigned in the Inspector; Init instantiates some of them.
    /// </summary>
    public GameObject _musicMenu;
    public GameObject _callJavaCode;
    public GameObject _tapjoyPlugin;
    public GameObject _chartBoostAndroidManager;
    public GameObject _facebookManager;
    public GameObject _twitterAndroidManager;
    public GameObject _iABAndroidManager;
    public GameObject _googleAnalytics;
    public GameObject _storeKitManager;
    public GameObject _chartboostManager_iOS;
    public GameObject _twitterManager_iOS;
    #endregion

    /// <summary>
    /// Static, so it survives scene reloads and Init runs once per app run.
    /// </summary>
    static bool _doneInit = false;
    static bool _firstTimeUnpause = true;
    /// <summary>
    /// Per instance, so every new MenuScript calls GiveBonus on its first frame.
    /// </summary>
    bool _firstUpdate = true;
    // Use this for initialization
    void Start()
    {
        
    }

    void Awake()
    {
        if (!_doneInit)
        {
            _doneInit = true;
            this.Init();
        }
    }

    private void Init()
    {
        // Keeps the screen awake for the whole session.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        var go = (GameObject)Instantiate(_googleAnalytics);
        // Strips Unity's "(Clone)" suffix so the instance keeps the prefab's name.
        go.name = go.name.Replace("(Clone)", string.Empty);

        go = (GameObject)Instantiate(_musicMenu);
        go.name = go.name.Replace("(Clone)", string.Empty);

        go = (GameObject)Instantiate(_callJavaCode);
        go.name = go.name.Replace("(Clone)", string.Empty);

        go = (GameObject)Instantiate(_tapjoyPlugin);
        go.name = go.name.Replace("(Clone)", string.Empty);

        go = (GameObject)Instantiate(_facebookManager);
        go.name = go.name.Replace("(Clone)", string.Empty);

        Instantiate(_iABAndroidManager);
        Instantiate(_chartBoostAndroidManager);
        Instantiate(_twitterAndroidManager);

        ConfigureChartBoost();
        ConfigureTapjoy();
        ConfigureIAP();

    }

    void Update()
    {
        if (_firstUpdate)
        {
            _firstUpdate = false;
            GameManager.GiveBonus();
        }
    }

    private void ConfigureChartBoost()
    {
        ChartBoostAndroid.init(Constants.ChartBoostAppID, Constants.ChartBoostAppSignature);
        if (Constants.CanShowAds)
        {
            ChartBoostAndroid.cacheInterstitial();
        }
    }

    private void ConfigureTapjoy()
    {

    }

    private void ConfigureIAP()
    {
        // The purchase handlers are attached only after the billing-supported event fires;
        // CanDoIAP stores the reported result.
        IABAndroid.init(Constants.AndroidPublickKey);

        IABAndroidManager.billingSupportedEvent += (result) =>
        {
            GameManager.CanDoIAP = result;

            IABAndroidManager.purchaseSucceededEvent += GameManager.NutsPurchaseSucceeded;
            IABAndroidManager.purchaseFailedEvent += GameManager.NutsPurchaseFailed;
        };

    }

    public void OnApplicationPause(bool pause)
    {
        // The first resume is skipped; each later resume gives the bonus.
        if (!pause)
        {
            if (_firstTimeUnpause)
            {
                _firstTimeUnpause = false;
                return;
            }
            GameManager.GiveBonus();
        }


    }
}
