/*
 * A single persistent service object for ads, remote settings and the cloud player record. Awake
 * keeps the first instance across scenes and destroys later copies. Start signs the local user in
 * and fetches a remote config row that can switch ads off or change their interval. A second later
 * it requests the interstitial and, if enabled, the banner. Player records are found by device ID
 * and created when missing, and the stored object ID gates later updates.
 */
using System.Diagnostics;
using cn.bmob.api;
using cn.bmob.exception;
using cn.bmob.http;
using cn.bmob.io;
using cn.bmob.response;
using System.Collections.Generic;
using UnityEngine;
using System;
using Umeng;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class GameUtility : MonoBehaviour
{
    /// <summary>
    /// Backend table name for player records, passed to every Find, Create, Update and Get call
    /// below.
    /// </summary>
    const string TABLENAME = "PIANO_PLAYERDATA";

    /// <summary>
    /// Set by the first Awake; GameManager calls ShowExitInterstitial through it.
    /// </summary>
    public static GameUtility instance;
    /// <summary>
    /// Static, so the count of finished games survives level reloads; it is compared with
    /// ShowAdInterval.
    /// </summary>
    public static int PlayTimes = 0;
    /// <summary>
    /// Static, so the loaded ad outlives scene reloads; it is replaced each time it is shown.
    /// </summary>
    public static InterstitialAd interstitial;
    
    /// <summary>
    /// Remote settings row; readFields maps the backend column names onto these properties, for
    /// example ShowAdInterval into ShowInterval.
    /// </summary>
    public class BmobConfig : BmobTable
    {
        public BmobBoolean ShowAD { get; set; }

        public BmobBoolean ShowBanner { get; set; }

        public BmobBoolean ShowIOSAD { get; set; }

        public BmobBoolean ShowIOSBanner { get; set; }

        public BmobInt ShowInterval { get; set; }

        public override void readFields(BmobInput input)
        {
            base.readFields(input);
            this.ShowAD = input.getBoolean("ShowExitAD");
            this.ShowBanner = input.getBoolean("ShowBanner");
            this.ShowIOSAD = input.getBoolean("ShowIOSExitAD");
            this.ShowIOSBanner = input.getBoolean("ShowIOSBanner");
            this.ShowInterval = input.getInt("ShowAdInterval");
        }
        
        /// <summary>
        /// Writes no fields of its own beyond the base ones.
        /// </summary>
        public override void write(BmobOutput output, bool all)
        {
            base.write(output, all);
        }
    }
    /// <summary>
    /// Defaults used until getConfig succeeds; a failed fetch leaves them as they are.
    /// </summary>
    public static int ShowAdInterval=3;
    public static bool ShowExitAD = true;
    public static bool ShowBanner = true;

    private BmobUnity Bmob;

    /// <summary>
    /// Player record; the column names in readFields and write must match the ones queried
    /// elsewhere, such as deviceID in GetPlayerDataByDeviceID.
    /// </summary>
    public class BmobPlayerData: BmobTable
    {
        private string fTable;

        public BmobPlayerData() { }

        public BmobPlayerData(string tableName)
        {
            this.fTable = tableName;
        }
        public BmobInt score { get; set; }

        public override string table
        {
            get
            {
                // A record built with the no-argument constructor falls back to the base table
                // name.
                return this.fTable != null ? this.fTable : base.table;
            }
        }
        public string playerName { get; set; }

        public string DeviceID { get; set; }

        public override void readFields(BmobInput input)
        {
            base.readFields(input);
            this.score = input.getInt("score");
            this.playerName = input.getString("playerName");
            this.DeviceID = input.getString("deviceID");
            this.playerDeviceName= input.getString("playerDeviceName");
            this.playerDeviceType=input.getString("deviceType");
        }
        public override void write(BmobOutput output, bool all)
        {
            base.write(output, all);
            output.Put("score", this.score);
            output.Put("playerName", this.playerName);
            output.Put("deviceID", this.DeviceID);
            output.Put("playerDeviceName", this.playerDeviceName);
            output.Put("deviceType",this.playerDeviceType);
        }
        public string playerDeviceName { get; set; }
        public string playerDeviceType { get; set; }
    }

    string PlayerName;
    string PlayerDeviceName;
    string PlayerDeviceType;
    /// <summary>
    /// Backend object ID of this device's record; it is null until a find or create succeeds, and
    /// the update methods do nothing while it is null.
    /// </summary>
    string TableObjectID;

    /// <summary>
    /// Starts true, so only a focus gain that follows a focus loss is counted as a return.
    /// </summary>
    private bool lastFocus= true;

    private static BannerView bannerView;
    float pressTime=0;
    int FocusTimes=0;

    #region _AD
    private static string GoogleBannerAdId_GP = "YOUR_ADMOB_BANNER_AD_UNIT_ID";

    private static string  GoogleAdId_GP = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";

    #endregion

    void Awake()
    {
        // The first instance survives scene loads; any copy created by a reload destroys itself
        // and returns before touching instance.
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        instance = this;

        // Until we find out our hardcoded to use standard mode
        Application.targetFrameRate = 60;

        // Analytics start once, only in the surviving instance.
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "Google Play");

    }

    void Start()
    {
        Social.localUser.Authenticate(HandleAuthenticated);
        getConfig();
        // RequestAD runs a second later, by which time getConfig may already have changed
        // ShowExitAD and ShowBanner.
        Invoke("RequestAD", 1);
    }
    void RequestAD()
    {
        RequestInterstitial();
        if (ShowBanner)
        {
            RequestAdmobBanner();
        }
    }

    #region _BMOB

    void getConfig()
    {
        Bmob = gameObject.GetComponent<BmobUnity>();
        // Reads one fixed row of the Config table; on success the remote values replace the static
        // defaults.
        Bmob.Get<BmobConfig>("Config", "RCes222G", new BmobCallback<BmobConfig>
        (
        (BmobConfig resp, BmobException exception) =>
        {
            if (exception != null)
            {
                print("查询失败, 失败原因为： " + exception.Message);
                return;
            }
            GameUtility.ShowExitAD = resp.ShowAD.Get();
            GameUtility.ShowBanner = resp.ShowBanner.Get();
            GameUtility.ShowAdInterval = resp.ShowInterval.Get();
        }
        )
        );
    }
    public void GetPlayerDataByDeviceID()
    {      
        //first find player by ID
        BmobQuery query = new BmobQuery();
        query.WhereEqualTo("deviceID", SystemInfo.deviceUniqueIdentifier);
        Bmob.Find<BmobPlayerData>(TABLENAME,query, new BmobCallback<QueryCallbackData<BmobPlayerData>>
        (
        (QueryCallbackData<BmobPlayerData> resp, BmobException exception) =>
        {
            if (exception != null)
            {
                print("查询失败, 失败原因为： " + exception.Message);
                return;
            }
            // 遍历结果集
            List<BmobPlayerData> results = resp.results;
            // An empty result creates a new record, and the loop below then runs zero times.
            if (results.Count==0)
            {
                CreatePlayerData();
            }
            // If several records match, the last one's ID and fields win.
            foreach (BmobPlayerData playerData in results)
            {
                TableObjectID =playerData.objectId;
                PlayerName = playerData.playerName;
                PlayerDeviceName= playerData.playerDeviceName;
                PlayerDeviceType= playerData.playerDeviceType;
                // The stored score is passed to Util.SetLastScore in the same way a finished
                // round's score is.
                Util.SetLastScore(playerData.score.Get());
                print("获取的对象为： " + playerData.ToString());
            }
        }
        )
        );
    }    
    public void CreatePlayerData()
    {
        BmobPlayerData playerData = new BmobPlayerData(TABLENAME);
        // New records start from the locally stored best score.
        playerData.score = (BmobInt)Util.GetBestScore();

        playerData.DeviceID = SystemInfo.deviceUniqueIdentifier;  //Device ID
        PlayerDeviceName = SystemInfo.deviceName;
        PlayerName = "Unknown";
        playerData.playerName = PlayerName;

        playerData.playerDeviceName = PlayerDeviceName;
        PlayerDeviceType = "Unknown";
        PlayerDeviceType = "Android";
        playerData.playerDeviceType = PlayerDeviceType;
        Bmob.Create(TABLENAME, playerData, new BmobCallback<CreateCallbackData>
        (
        (CreateCallbackData resp, BmobException exception) =>
        {
            if (exception != null)
            {
                print("保存失败, 失败原因为： " + exception.Message);
                return;
            }
            // The update methods only work once this ID is set.
            TableObjectID = resp.objectId;
            print("保存成功, @" + resp.createdAt);
        }
        )
        );
    }

    public void UpdatePlayerData(int score)
    {
        // Without a record ID there is nothing to update, so the call is dropped, not queued.
        if (TableObjectID == null)
            return;
        BmobPlayerData newData = new BmobPlayerData(TABLENAME);
        newData.score = (BmobInt)score;
        newData.playerName = PlayerName;
        Bmob.Update(TABLENAME, TableObjectID, newData,
                    new BmobCallback<UpdateCallbackData>
               (
                    (UpdateCallbackData resp, BmobException exception) =>
                    {
                        if (exception != null)
                        {
                            print("保存失败, 失败原因为： " + exception.Message);
                            return;
                        }
                        print("保存成功, @" + resp.updatedAt);
                    }
                )
        );
    }
    public void UpdatePlayerName(string name)
    {
        if(TableObjectID==null)
           return ;
        BmobPlayerData newData = new BmobPlayerData(TABLENAME);
        // The local name changes even if the remote update later fails.
        PlayerName = name;
        newData.playerName = name;
        Bmob.Update(TABLENAME, TableObjectID, newData,
           new BmobCallback<UpdateCallbackData>
           (
                (UpdateCallbackData resp, BmobException exception) =>
                {
                    if (exception != null)
                    {
                        print("保存失败, 失败原因为： " + exception.Message);
                        return;
                    }
                    print("保存成功, @" + resp.updatedAt);
                }
           )
           ); 
    }
    void GetPlayerData()
    {       
        // Needs TableObjectID; the result is only printed.
        Bmob.Get<BmobPlayerData>(TABLENAME, TableObjectID, new BmobCallback<BmobPlayerData>
           (
                (BmobPlayerData resp, BmobException exception) =>
                {
                    if (exception != null)
                    {
                        print("查询失败, 失败原因为： " + exception.Message);
                        return;
                    }
                    print("获取的对象为： " + resp.ToString());
                }
           )
           );
    }


    #endregion

    public void ShowExitInterstitial()
    {
        // Each call counts one game. With the default interval of 3, the ad shows on the third
        // call if one is loaded, and a shown ad resets the count and loads the next one.
        PlayTimes++;
        if (ShowExitAD && interstitial!=null && interstitial.IsLoaded()&&PlayTimes>=ShowAdInterval)
        {
            PlayTimes = 0;
            interstitial.Show();
            RequestInterstitial();
        }
    }

    #region Banner

    /// <summary>
    /// Each call builds a new smart banner at the bottom; it is shown only when its load completes,
    /// in HandleAdLoaded.
    /// </summary>
    public static void RequestAdmobBanner()
    {
        string adUnitId = GoogleBannerAdId_GP;

        // Create a smart banner at the bottom of the screen.
        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

        // Register for ad events.
        bannerView.OnAdLoaded += HandleAdLoaded;
        bannerView.OnAdFailedToLoad += HandleAdFailedLoaded;
        // Load a banner ad.
        bannerView.LoadAd(createAdRequest());

    }

    public static void HandleAdLoaded(object sender, EventArgs args)
    {
        bannerView.Show();
        MonoBehaviour.print("HandleBannerAdLoaded event received.");
    }   
    public static void HandleAdFailedLoaded(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleBannerAdLoaded event received: " + args.Message);
    }


    /// <summary>
    /// Nothing is done before the first banner request.
    /// </summary>
    public static void HideBanner()
    {
        if(bannerView!=null)
        {
            bannerView.Hide();
            bannerView.Destroy();
        }

    }

    #endregion

    // Returns a default ad request.
    private static AdRequest createAdRequest()
    {
        return new AdRequest.Builder().Build();
    }

    #region _Insterstitial

    public static void RequestInterstitial()
    {
        // With exit ads switched off, no new interstitial is loaded; ShowExitInterstitial also
        // checks the flag.
        if (!GameUtility.ShowExitAD)
            return ;
        string adUnitId = GoogleAdId_GP;

        // The shown interstitial is released before a new one takes its place.
        if (interstitial != null)
            interstitial.Destroy();
        // Initialize an InterstitialAd.
        interstitial = new InterstitialAd(adUnitId);

        // Register for ad events.
        interstitial.OnAdLoaded += HandleInterstitialLoaded;

        // Load an interstitial ad.
        interstitial.LoadAd(createAdRequest());

    }

    public static void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLoaded event received.");
    }
    #endregion

    #region _GooglePlayner

    void HandleAuthenticated(bool success)
    {
        if (success)
        {
            UnityEngine.Debug.Log("Authenticated: " + Social.localUser.userName);
        }
        else
        {
            UnityEngine.Debug.Log("Failed to authenticated: " + Social.localUser.userName);
        }
    }
    #endregion


    void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            OnBackButtonPressed();
        }
    }
    void OnBackButtonPressed()
    {
        // GetKey is true on every frame the key is held, so the 0.5 s window keeps repeated frames
        // from calling Quit again.
        if (Time.time - pressTime < 0.5f)
            return;
        pressTime = Time.time;
        Application.Quit();
    }

    private void OnApplicationFocus(bool focus)
    {
        // Counts only returns after a focus loss. Every second return forces PlayTimes to the
        // interval and tries to show an interstitial, so leaving and coming back twice shows one
        // if it is loaded and exit ads are on.
        if (focus&& !lastFocus)
        {
            FocusTimes++;
            if (FocusTimes > 1)
            {
                GameUtility.PlayTimes = GameUtility.ShowAdInterval;
                ShowExitInterstitial();
                FocusTimes = 0;
            }

        }
        lastFocus =focus;
    }
}
