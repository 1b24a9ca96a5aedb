/*
 * Runs one round of the game. Awake resets tweens and the score. Start shows the intro panels for
 * the device language and, off mobile, starts on the first touch instead of the button. Earning or
 * losing a point spawns a background wipe at the given spot. OnGameOver records and reports the
 * score, plays a sound whose end reloads the level, then hides the player and asks GameUtility for
 * an interstitial.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
public class GameManager : MonoBehaviour
{
    public bool isStarted;
    SoundManager _sm;
    Player _player;
    public GameObject backgroundPrefab;
    [SerializeField]
    int m_point;
    public int point
    {
        get
        {
            return m_point;
        }
        set
        {
            m_point = value;
            pointText.text = value.ToString();
            // Speed grows with the score: 150 points gives a time scale of 1.5, and the float
            // division lets small scores count too; a score of -30 slows time to 0.9.
            Time.timeScale = 1 + value / 300f;
        }
    }
    public Button buttonStart;
    public CanvasGroup[] canvasGroupsIntro;
    public CanvasGroup[] canvasGroupsIntroCn;
    public CanvasGroup[] canvasGroupsInGame;
    public Text pointText;
    private static Action m_LoadComplete;

    public int numberOfPlayToShowInterstitial = 5;

    public string VerySimpleAdsURL = "http://u3d.as/oWD";

    // Use this for initialization
    void Awake()
    {
        // DOTween is initialised only near startup; later scene reloads just kill the tweens left
        // from the previous round without completing them.
        if (Time.realtimeSinceStartup < 1)
        {
            DOTween.Init();
        }
        DOTween.KillAll(false);
        Application.targetFrameRate = 60;
        System.GC.Collect();  //垃圾处理
        Resources.UnloadUnusedAssets();  //卸载所有未被使用的Asset
        _sm = FindObjectOfType<SoundManager>();
        _player = FindObjectOfType<Player>();
        // Setting through the property also resets the score text and the time scale to 1.
        point = 0;
    }
    void Start()
    {
        if(Application.systemLanguage==SystemLanguage.Chinese||Application.systemLanguage==SystemLanguage.ChineseSimplified
        ||Application.systemLanguage==SystemLanguage.ChineseTraditional)
        {
            foreach (var item in canvasGroupsIntroCn)
            {
                item.gameObject.SetActive(true);
                item.alpha = 1;
            }
        }
        else
        {
             foreach (var item in canvasGroupsIntro)
            {
                item.gameObject.SetActive(true);
                item.alpha = 1;
            }
        }
        foreach (var item in canvasGroupsInGame)
        {
            item.gameObject.SetActive(false);
            item.alpha = 0;
        }
        pointText.text = "0";
        if (!Application.isMobilePlatform)
        {
            InputTouch.OnTouchedDown += OnTouchedDown;
            buttonStart.onClick.RemoveAllListeners();
            buttonStart.gameObject.SetActive(false);
        }
    }
    void OnTouchedDown(TouchDirection td)
    {
        // Unsubscribing first keeps later touches from calling DOStart again.
        InputTouch.OnTouchedDown -= OnTouchedDown;
        DOStart();
    }
    public void PlaySound()
    {
        _sm.PlayPointSound(point);
    }
    public void DOStart()
    {
        _player.DOEnableTouch();
        isStarted = true;
        foreach (CanvasGroup c in canvasGroupsIntro)
        {
            // Each lambda captures its own loop variable, so every panel is deactivated after its
            // own one-second fade.
            c.DOFade(0, 1).OnComplete(() =>
            {
                c.gameObject.SetActive(false);
            });
        }
        foreach (CanvasGroup c in canvasGroupsIntroCn)
        {
            c.DOFade(0, 1).OnComplete(() =>
           {
               c.gameObject.SetActive(false);
           });
        }
        foreach(CanvasGroup c in canvasGroupsInGame)
        {
            // Panels are activated before fading in from the alpha 0 that Start gave them.
            c.gameObject.SetActive(true);
            c.DOFade(1, 1);
        }
    }
    
    public void OnEarnPoint(Vector2 pos)
    {
        point++;
        // The score was just incremented, so this holds whenever it was zero or more beforehand.
        if (point>0)
        {
            GameObject bg = Instantiate(backgroundPrefab);
            bg.GetComponent<BackgroundAnim>().Init(Util.GetRandomColor(), pos);
        }
    }
    public void OnLosePoint(Vector2 pos)
    {
        point--;
        GameObject bg = Instantiate(backgroundPrefab);
        // Losing a point always plays the shrinking wipe, even when the score goes negative.
        bg.GetComponent<BackgroundAnim>().InitReverse(Util.GetRandomColor(), pos);
    }
    public void OnGameOver()
    {
        Util.SetLastScore(point);
        SubmitToLeaderBoard(point);  // 提交分数到排行榜

        // These delays set the order at the end of a round: the sound starts after 0.2 s and the
        // ad after 0.5 s, while the reload waits for the sound's completion callback.
        Invoke("PlayGameOverSound", 0.2f);
        Invoke("ShowAD", 0.5f);
        
    }
    void PlayGameOverSound()
    {
        _sm.PlayGameOverSound(() =>
        {
            Util.ReloadLevel();
        });
    }

    private void ShowAD()//播放插屏
    {
        _player.gameObject.SetActive(false); //Hide player
        GameUtility.instance.ShowExitInterstitial();
    }
    
    #region _GooglePlayner
    private static string LeaderBoardId = "YOUR_LEADERBOARD_ID";

    public static void SubmitToLeaderBoard(int score)
    {
        // Reports through Unity's Social API; the result only reaches HandleSubmit, which logs it.
        Social.ReportScore(score, LeaderBoardId, HandleSubmit);
    }

    public static bool checkLeaderBoard()
    {
        return Social.localUser.authenticated;
    }
 
    private static void HandleSubmit(bool success)
    {
        if (success)
        {
            Debug.Log("Posted: " + Social.localUser.userName);
        }
        else
        {
            Debug.Log("Failed to post: " + Social.localUser.userName);
        }
    }
    #endregion

}
