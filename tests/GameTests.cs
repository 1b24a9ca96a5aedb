/*
 * Drives the game through Program.Launch and then text commands passed to Program.Run, such as
 * wait, touch, button, earn, lose and gameover. After each step the tests inspect the live scene,
 * the static GameUtility settings, PlayerPrefs and the console text captured in log. The
 * constructor rebuilds every piece of shared state before each test: a temporary PlayerPrefs file,
 * the cleared BmobUnity table cache, the ad defaults, the touch handler, the local user and the
 * console redirect. Every game test calls Launch before any Run command.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using cn.bmob.api;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using PlayerData = GameUtility.BmobPlayerData;

// Runs the game as the start joins it. The tests share static state and run one at a time in this class.
public class GameTests
{
    /// <summary>
    /// Collects everything the game writes to Console, because the constructor redirects output
    /// here; Count and the Contains assertions read it.
    /// </summary>
    StringWriter log = new StringWriter();

    // The one place where shared state is reset: a fresh device, cloud, user and log for each test.
    public GameTests()
    {
        // A new temp file for every test means scores and names saved by earlier tests cannot leak
        // into this one.
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.GetTempFileName());
        // Cleared so that only ConfigFetchFailureKeepsDefaults, which points it at a file
        // containing "{}", sees a different cloud table source.
        Environment.SetEnvironmentVariable("BMOB_TABLES", null);
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
        // Reflection nulls BmobUnity's private static tables cache so cloud records from earlier
        // tests vanish; if the field is renamed, GetField returns null and this line throws
        // NullReferenceException.
        typeof(BmobUnity).GetField("tables", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // These are the defaults that ConfigFetchFailureKeepsDefaults expects to survive a failed
        // config fetch (interval 3, exit ad on).
        GameUtility.PlayTimes = 0;
        GameUtility.ShowAdInterval = 3;
        GameUtility.ShowExitAD = GameUtility.ShowBanner = true;
        GameUtility.interstitial = null;
        InputTouch.OnTouchedDown = null;
        Social.localUser = new LocalUser();
        Console.SetOut(log);
    }

    /// <summary>
    /// These properties search the scene on every access, so they still find the current objects
    /// after a game-over reload.
    /// </summary>
    static GameManager gm { get { return Object.FindObjectOfType<GameManager>(); } }
    static BackgroundAnim[] sweeps { get { return Object.FindObjectsOfType<BackgroundAnim>(); } }
    /// <summary>
    /// Names are returned in FindObjectsOfType order, and the tests compare the whole array in that
    /// order.
    /// </summary>
    static string[] groups { get { return Object.FindObjectsOfType<CanvasGroup>().Select(g => g.gameObject.name).ToArray(); } }
    /// <summary>
    /// Splitting on text gives one more piece than there are matches. For example, "x requested y
    /// requested" splits into 3 pieces, so Count returns 2.
    /// </summary>
    int Count(string text) { return log.ToString().Split(text).Length - 1; }

    static void Run(params string[] lines)
    {
        foreach (string line in lines) Program.Run(line);
    }

    static PlayerData[] Records()
    {
        PlayerData[] found = null;
        // The result is kept only if the callback runs before Find returns; otherwise Records
        // returns null. The error argument e is not examined.
        GameUtility.instance.GetComponent<BmobUnity>().Find<PlayerData>("PIANO_PLAYERDATA", new BmobQuery(), (r, e) => found = r.results.ToArray());
        return found;
    }

    [Fact]
    public void LaunchFetchesConfigSignsInAndRequestsAds()
    {
        // Launch(false) and Launch(true) select the two intro behaviours contrasted in
        // IntroOffMobileFirstTouchStarts and IntroByLanguageAndPlatform.
        Program.Launch(false);
        Assert.Equal("Google Play", Umeng.Analytics.channelId);
        Run("wait 0.9");
        Assert.Equal(2, GameUtility.ShowAdInterval);
        Assert.Contains("Authenticated: ", log.ToString());
        // By 0.9 s the config has arrived and sign-in is done, but no ad has been requested yet;
        // the ads appear only after a further 0.2 s.
        Assert.Equal(0, Count("requested"));
        Run("wait 0.2");
        Assert.True(GameUtility.interstitial.IsLoaded());
        Assert.Equal(1, Count("Ad: banner shown"));
    }

    [Fact]
    public void ConfigFetchFailureKeepsDefaults()
    {
        string empty = Path.GetTempFileName();
        File.WriteAllText(empty, "{}");
        Environment.SetEnvironmentVariable("BMOB_TABLES", empty);
        Program.Launch(false);
        Run("wait 0.1");
        Assert.Equal(3, GameUtility.ShowAdInterval);
        Assert.True(GameUtility.ShowExitAD);
        Assert.Contains("查询失败", log.ToString());
    }

    [Fact]
    public void IntroOffMobileFirstTouchStarts()
    {
        Program.Launch(false);
        Run("wait 0.1", "button");
        // A button press alone leaves the English intro showing. Under Launch(false), only the
        // touch starts the game.
        Assert.Equal(new[] { "Intro Title", "Intro Hint" }, groups);
        Assert.Equal("0", gm.pointText.text);
        Assert.Equal(1, Time.timeScale);
        Assert.False(gm.isStarted);
        Run("touch 900 100");
        Assert.True(gm.isStarted);
    }

    [Fact]
    public void IntroByLanguageAndPlatform()
    {
        Environment.SetEnvironmentVariable("LANG", "zh_TW.UTF-8");
        Program.Launch(true);
        Run("wait 0.1", "touch 100 100");
        Assert.Equal(new[] { "Intro Title Cn", "Intro Hint Cn" }, groups);
        Assert.False(gm.isStarted);
        Run("button");
        Assert.True(gm.isStarted);
    }

    [Fact]
    public void StartFadesIntroOutAndGameIn()
    {
        Program.Launch(false);
        Run("wait 0.1", "touch 100 100", "wait 0.5");
        // Halfway through the fade, the intro is partly transparent. After a total of 1.1 s, only
        // InGame remains at full alpha.
        Assert.InRange(gm.canvasGroupsIntro[0].alpha, 0.1f, 0.9f);
        Assert.True(Object.FindObjectOfType<Player>().touchEnabled);
        Run("wait 0.6");
        Assert.Equal(new[] { "InGame" }, groups);
        Assert.Equal(1, gm.canvasGroupsInGame[0].alpha);
    }

    [Fact]
    public void EarnPointSweepsInItsColour()
    {
        Program.Launch(false);
        Run("wait 0.1");
        Color before = Camera.main.backgroundColor;
        Run("earn 0 0");
        Assert.Equal("1", gm.pointText.text);
        // A single earned point raises timeScale from 1 to 1 + 1/300.
        Assert.Equal(1 + 1 / 300f, Time.timeScale);
        Color sweep = sweeps[0].sr.color;
        // At 0.3 s the note has played but the camera colour is unchanged. At 0.6 s the camera has
        // taken on the sweep's colour and the sweep object is gone.
        Run("wait 0.3");
        Assert.Equal(1, Count("Sound: note D"));
        Assert.Equal(before, Camera.main.backgroundColor);
        Run("wait 0.3");
        Assert.Equal(sweep, Camera.main.backgroundColor);
        Assert.Empty(sweeps);
    }

    [Fact]
    public void SweepsStaggerAndStack()
    {
        Program.Launch(false);
        Run("wait 0.1", "earn 0 0", "earn 1 1", "wait 0.05");
        // Two quick earns give sorting orders -49 and -48. The first sweep is already growing
        // while the second still has scale 1, so they start in a staggered way.
        Assert.Equal(new[] { -49, -48 }, sweeps.Select(s => s.sr.sortingOrder));
        Assert.True(sweeps[0].transform.localScale.x > 1);
        Assert.Equal(1, sweeps[1].transform.localScale.x);
        Run("wait 1", "lose 0 0", "lose 0 0", "lose 0 0", "earn 0 0");
        // Three losses then an earn stack their sweeps downwards at -51, -52 and -53.
        Assert.Equal(new[] { -51, -52, -53 }, sweeps.Select(s => s.sr.sortingOrder));
    }

    [Fact]
    public void LosePointRevealsNewColourAtOnce()
    {
        Program.Launch(false);
        Run("wait 0.1");
        Color before = Camera.main.backgroundColor;
        Run("lose 0 0");
        Assert.Equal("-1", gm.pointText.text);
        // A loss hands the old colour to the sweep and changes the camera at once, so the new
        // colour shows underneath straight away.
        Assert.Equal(before, sweeps[0].sr.color);
        Assert.NotEqual(before, Camera.main.backgroundColor);
        Run("wait 0.6");
        Assert.Empty(sweeps);
    }

    [Fact]
    public void GameOverKeepsScoreReportsItAndReloads()
    {
        Program.Launch(false);
        Run("wait 0.1", "earn 0 0", "earn 0 0", "gameover");
        Assert.Equal(2, PlayerPrefs.GetInt("LastScore", 0));
        Assert.Equal(2, Social.reportedScores.Last());
        Assert.Contains("Posted: ", log.ToString());
        // The game-over sound plays after 0.15 s but by 0.55 s. By then the Player is destroyed
        // and PlayTimes is 1; after 1.55 s the scene has reloaded with a single GameUtility.
        Run("wait 0.15");
        Assert.Equal(0, Count("Sound: game over"));
        Run("wait 0.4");
        Assert.Equal(1, Count("Sound: game over"));
        Assert.Null(Object.FindObjectOfType<Player>());
        Assert.Equal(1, GameUtility.PlayTimes);
        Run("wait 1");
        Assert.Equal("0", gm.pointText.text);
        Assert.NotNull(Object.FindObjectOfType<Player>());
        Assert.Single(Object.FindObjectsOfType<GameUtility>());
        Run("gameover");
        // A second game over with 0 points stores 0 as the last score, while the best score stays
        // at 2.
        Assert.Equal(0, PlayerPrefs.GetInt("LastScore", 0));
        Assert.Equal(2, Util.GetBestScore());
    }

    [Fact]
    public void InterstitialRule()
    {
        Program.Launch(false);
        Run("wait 1.1");
        // With the interval of 2 taken from the config, only the second call shows an ad. While
        // ShowExitAD is false, nothing shows. Focus off/on also triggers the check, and here only
        // the second focus cycle shows an ad.
        GameUtility.instance.ShowExitInterstitial();
        Assert.Equal(0, Count("Ad: interstitial shown"));
        GameUtility.instance.ShowExitInterstitial();
        Assert.Equal(1, Count("Ad: interstitial shown"));
        Assert.True(GameUtility.interstitial.IsLoaded());
        GameUtility.ShowExitAD = false;
        GameUtility.instance.ShowExitInterstitial();
        GameUtility.instance.ShowExitInterstitial();
        Assert.Equal(1, Count("Ad: interstitial shown"));
        GameUtility.ShowExitAD = true;
        Run("focus off", "focus on");
        Assert.Equal(1, Count("Ad: interstitial shown"));
        Run("focus off", "focus on");
        Assert.Equal(2, Count("Ad: interstitial shown"));
    }

    [Fact]
    public void HideBannerHidesAndDestroysIt()
    {
        Program.Launch(false);
        Run("wait 1.1", "hidebanner");
        Assert.Equal(1, Count("Ad: banner hidden"));
        Assert.Equal(1, Count("Ad: banner destroyed"));
    }

    [Fact]
    public void CloudPlayerRecord()
    {
        Program.Launch(false);
        Run("wait 0.1");
        Util.SetLastScore(5);
        Run("upload 9", "rename Early");
        // An upload and a rename made before any sync create no cloud record.
        Assert.Empty(Records());
        Run("sync", "rename Guest7");
        PlayerData record = Records().Single();
        Assert.Equal(5, record.score.Get());
        Assert.Equal("Guest7", record.playerName);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, record.DeviceID);
        Run("upload 8");
        Util.SetLastScore(1);
        // A relaunch on the same device, with a local last score of 1, syncs the single record
        // back. LastScore becomes 8 and the name Guest7 is kept.
        Program.Launch(false);
        Run("wait 0.1", "sync");
        record = Records().Single();
        Assert.Equal(8, PlayerPrefs.GetInt("LastScore", 0));
        Assert.Equal("Guest7", record.playerName);
    }

    [Fact]
    public void LeaderboardCheckFollowsSignIn()
    {
        Program.Launch(false);
        // The check is false straight after launch and true once sign-in completes within 0.1 s.
        Assert.False(GameManager.checkLeaderBoard());
        Run("wait 0.1");
        Assert.True(GameManager.checkLeaderBoard());
    }

    [Fact]
    public void BackKeyQuitsAfterHalfASecond()
    {
        Program.Launch(false);
        // A back press is ignored until half a second after launch.
        Run("back");
        Assert.False(Engine.quitCalled);
        Run("wait 0.5", "back");
        Assert.True(Engine.quitCalled);
    }

    [Fact]
    public void CameraShowsTheGivenWidth()
    {
        Program.Launch(false);
        Run("fit 12");
        // orthographicSize * 2 * aspect is the visible width, compared to 3 decimal places.
        Assert.Equal(12, Camera.main.orthographicSize * 2 * Camera.main.aspect, 3);
    }

    [Fact]
    public void ColourHelpersWorkInHSB()
    {
        // Blending runs in HSB. Red at 0° and blue at 240° meet at 300°, which is magenta. Grey (S
        // 0, B 0.5) blended with green (S 1, B 1) gives S 0.5 and B 0.75, so the minimum channel
        // is 0.75 × 0.5 = 0.375.
        Assert.Equal("RGBA(1.000, 0.000, 1.000, 1.000)", new Color(1, 0, 0).Slerp(new Color(0, 0, 1), 0.5f).ToString());
        Assert.Equal("RGBA(0.375, 0.750, 0.375, 1.000)", new Color(0.5f, 0.5f, 0.5f).Slerp(new Color(0, 1, 0), 0.5f).ToString());
        Color c = new Color(1, 0, 0);
        // H accepts degrees (120 gives green) and also 2/3, which gives blue at 240°, two thirds
        // of a turn.
        c.H(120, ref c);
        Assert.Equal("RGBA(0.000, 1.000, 0.000, 1.000)", c.ToString());
        c.H(2 / 3f, ref c);
        Assert.Equal("RGBA(0.000, 0.000, 1.000, 1.000)", c.ToString());
        c.S(0f, ref c);
        // Saturation 0 greys the colour, and B(180) gives brightness 0.5, that is 180 out of 360.
        c.B(180, ref c);
        Assert.Equal("RGBA(0.500, 0.500, 0.500, 1.000)", c.ToString());
    }

    [Fact]
    public void ReplayFlagKeptUntilQuit()
    {
        Program.Launch(false);
        Run("record", "stoprecord 7");
        Assert.Contains("Everyplay: score = 7", log.ToString());
        Program.Launch(false);
        // The video flag survives a relaunch and is cleared only by quit.
        Assert.True(Object.FindObjectOfType<EveryplayHelper>().haveVideo);
        Run("quit");
        Assert.False(Object.FindObjectOfType<EveryplayHelper>().haveVideo);
    }
}
