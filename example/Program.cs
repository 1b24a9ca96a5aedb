// The start: does the Unity player's part. It builds the scene in code, runs frames at 60 a second and
// turns lines on standard input into touches, keys and the calls the rest of the game makes.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using cn.bmob.api;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// One frame's length in seconds; every frame the driver runs has this length, and wait turns
    /// seconds into a frame count with it.
    /// </summary>
    const float frame = 1f / 60;
    /// <summary>
    /// Printed for any line whose first word and word count match no case in Run, an empty line
    /// included.
    /// </summary>
    const string usage = "usage: wait S | touch X Y | button | back | focus off|on | quit | earn X Y | lose X Y | gameover"
        + " | fit W | sync | upload N | rename NAME | hidebanner | leaderboard | record | stoprecord N";

    public static void Main(string[] args)
    {
        Launch(args.Contains("--mobile"));
        string line;
        // Reads until input ends or something has called Application.Quit, which sets
        // Engine.quitCalled; the game's state is printed after every command, quit included.
        while (!Engine.quitCalled && (line = Console.ReadLine()) != null)
        {
            Run(line);
            Console.WriteLine(State());
        }
    }

    public static void Launch(bool mobile)
    {
        // Set before Engine.Launch builds the scene, so scripts that read it when they wake or
        // start already see the chosen platform.
        Application.isMobilePlatform = mobile;
        Engine.Launch(BuildScene);
    }

    // The scene as the editor holds it; art and sound are blank placeholders.
    static void BuildScene()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>().orthographicSize = 5;
        camera.AddComponent<CameraFiter>();

        // A prefab stays out of the scene's object list, so it gets no messages, is never found,
        // and serves only as the GameManager's template.
        GameObject background = new GameObject("Background", true);
        background.AddComponent<SpriteRenderer>().sprite = new Sprite();
        background.AddComponent<BackgroundAnim>();

        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.backgroundPrefab = background;
        // Group creates each object inactive, and FindObjectsOfType skips inactive objects, so
        // State lists a group only once the game activates it.
        gm.canvasGroupsIntro = new[] { Group("Intro Title"), Group("Intro Hint") };
        gm.canvasGroupsIntroCn = new[] { Group("Intro Title Cn"), Group("Intro Hint Cn") };
        gm.canvasGroupsInGame = new[] { Group("InGame") };
        gm.pointText = gm.canvasGroupsInGame[0].gameObject.AddComponent<Text>();
        gm.buttonStart = new GameObject("Button Start").AddComponent<Button>();
        gm.buttonStart.onClick.AddListener(gm.DOStart);

        SoundManager sm = new GameObject("SoundManager").AddComponent<SoundManager>();
        sm.audioSource = sm.gameObject.AddComponent<AudioSource>();
        // AudioClip.Create gives a length of samples over frequency, so each note lasts 22050 /
        // 44100 = 0.5 s and the game-over clip 1 s.
        sm.noteClips = new[] { "C", "D", "E", "G", "A" }.Select(n => AudioClip.Create("note " + n, 22050, 1, 44100, false)).ToArray();
        sm.gameOverClip = AudioClip.Create("game over", 44100, 1, 44100, false);

        new GameObject("Player").AddComponent<Player>();
        new GameObject("InputTouch").AddComponent<InputTouch>();
        new GameObject("EveryplayHelper").AddComponent<EveryplayHelper>();
        GameObject utility = new GameObject("GameUtility");
        utility.AddComponent<GameUtility>();
        utility.AddComponent<BmobUnity>();
    }

    static CanvasGroup Group(string name)
    {
        GameObject g = new GameObject(name);
        g.SetActive(false);
        return g.AddComponent<CanvasGroup>();
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    public static void Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        GameManager gm = Object.FindObjectOfType<GameManager>();
        EveryplayHelper everyplay = Object.FindObjectOfType<EveryplayHelper>();
        // Joins the first word with the count of words after it, so "touch 100 200" becomes
        // "touch/2", and a wrong count falls to the usage text.
        string command = w.Length > 0 ? w[0] + "/" + (w.Length - 1) : "";
        switch (command)
        {
            case "wait/1":
                // Rounds to whole frames: wait 1 runs 60, wait 0.01 gives 0.6 and runs one, wait
                // 0.005 runs none; a quit stops the loop early.
                for (int i = (int)Math.Round(Number(w[1]) / frame); i > 0 && !Engine.quitCalled; i--) Engine.Frame(frame);
                break;
            // A touch is one frame pressed at screen pixel X, Y; InputTouch calls it Left when X
            // is below 540, half of Screen.width.
            case "touch/2": Engine.Frame(frame, new Vector3(Number(w[1]), Number(w[2]), 0)); break;
            case "button/0":
                // A hidden button does nothing, as for a player; while active, every click
                // listener runs, here GameManager.DOStart.
                if (gm.buttonStart.gameObject.activeSelf) gm.buttonStart.onClick.Invoke();
                break;
            case "back/0": Engine.Frame(frame, null, KeyCode.Escape); break;
            case "focus/1": Engine.SendAll("OnApplicationFocus", w[1] == "on"); break;
            case "quit/0": Application.Quit(); break;
            case "earn/2": gm.OnEarnPoint(new Vector2(Number(w[1]), Number(w[2]))); break;
            case "lose/2": gm.OnLosePoint(new Vector2(Number(w[1]), Number(w[2]))); break;
            case "gameover/0": gm.OnGameOver(); break;
            case "fit/1": Object.FindObjectOfType<CameraFiter>().DOFit(Number(w[1])); break;
            case "sync/0": GameUtility.instance.GetPlayerDataByDeviceID(); break;
            case "upload/1": GameUtility.instance.UpdatePlayerData(int.Parse(w[1])); break;
            case "rename/1": GameUtility.instance.UpdatePlayerName(w[1]); break;
            case "hidebanner/0": GameUtility.HideBanner(); break;
            case "leaderboard/0": Console.WriteLine("leaderboard: " + GameManager.checkLeaderBoard()); break;
            case "record/0":
            case "stoprecord/1":
                // The two commands share this case and are told apart by word count: a lone word
                // starts recording, and a second word is the number passed to StopRecording.
                if (w.Length == 1) everyplay.StartRecording();
                else everyplay.StopRecording(int.Parse(w[1]));
                Console.WriteLine("haveVideo: " + everyplay.haveVideo);
                break;
            default: Console.WriteLine(usage); break;
        }
    }

    public static string State()
    {
        GameManager gm = Object.FindObjectOfType<GameManager>();
        // Only groups on active objects appear, each with its alpha to two places.
        string groups = string.Join(", ", Object.FindObjectsOfType<CanvasGroup>().Select(g => g.gameObject.name + " " + g.alpha.ToString("F2")));
        // LastScore is read straight from PlayerPrefs under the key Util.SetLastScore writes;
        // sweeps counts the active BackgroundAnim objects.
        return string.Format(CultureInfo.InvariantCulture, "[score {0} | timeScale {1:F2} | camera {2} | groups {3} | sweeps {4} | last {5} best {6}]",
            gm.pointText.text, Time.timeScale, Camera.main.backgroundColor, groups, Object.FindObjectsOfType<BackgroundAnim>().Length,
            PlayerPrefs.GetInt("LastScore", 0), Util.GetBestScore());
    }
}
