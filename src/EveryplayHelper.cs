/*
 * Wraps gameplay recording. StopRecording attaches the score as metadata, ends the recording and
 * marks that a video exists. That flag is kept in PlayerPrefs, so it outlives scene loads, and it
 * is cleared when the application quits.
 */
using UnityEngine;

public class EveryplayHelper : MonoBehaviour
{
    public bool haveVideo
    {
        set
        {
            if (value)
                PlayerPrefs.SetInt("_HAVE_VODEO_", 1);
            else
                PlayerPrefs.SetInt("_HAVE_VODEO_", 0);
            PlayerPrefs.Save();  //It's better to save every time, in case that the player quit unusually.
        }
        get
        {
            return PlayerPrefs.GetInt("_HAVE_VODEO_", 0) == 1;
        }
    }

    public void StartRecording()
    {
        Everyplay.StartRecording();
    }
    public void StopRecording(int point)
    {
        Everyplay.SetMetadata("score", point);
        Everyplay.StopRecording();
        haveVideo = true;
    }

    private void OnApplicationQuit()
    {
        haveVideo = false;
        PlayerPrefs.Save();
    }
}
