using UnityEngine;

/// <summary>
/// The player. Its touch control stays off until the game starts.
/// </summary>
public class Player : MonoBehaviour
{
    public bool touchEnabled;

    public void DOEnableTouch()
    {
        touchEnabled = true;
    }
}
