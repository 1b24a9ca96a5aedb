using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shared helpers: sweep colours, the last and best scores in PlayerPrefs, and the level reload.
/// </summary>
public static class Util
{
    const string LASTSCORE = "LastScore";
    const string BESTSCORE = "BestScore";

    public static Color GetRandomColor()
    {
        // A random hue at fixed saturation and brightness keeps every sweep bright.
        return new HSBColor(Random.value, 0.6f, 0.9f).ToColor();
    }

    public static void SetLastScore(int score)
    {
        PlayerPrefs.SetInt(LASTSCORE, score);
        if (score > GetBestScore())
        {
            PlayerPrefs.SetInt(BESTSCORE, score);
        }
        PlayerPrefs.Save();
    }

    public static int GetBestScore()
    {
        return PlayerPrefs.GetInt(BESTSCORE, 0);
    }

    public static void ReloadLevel()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
