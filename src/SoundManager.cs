using UnityEngine;
using System;

/// <summary>
/// Plays a note for each point, going round the note clips, and the game-over sound.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip[] noteClips;
    public AudioClip gameOverClip;
    Action m_GameOverSoundEnd;

    public void PlayPointSound(int point)
    {
        // The score can fall below zero, so the index wraps both ways.
        int n = noteClips.Length;
        audioSource.PlayOneShot(noteClips[(point % n + n) % n]);
    }

    public void PlayGameOverSound(Action onEnd)
    {
        audioSource.PlayOneShot(gameOverClip);
        m_GameOverSoundEnd = onEnd;
        Invoke("GameOverSoundEnded", gameOverClip.length);
    }

    void GameOverSoundEnded()
    {
        m_GameOverSoundEnd();
    }
}
