/*
 * Sets the orthographic size so that exactly the given world width spans the screen.
 */
using UnityEngine;

public class CameraFiter : MonoBehaviour
{
    public void DOFit(float widthToBeSeen)
    {
        Camera.main.orthographicSize = widthToBeSeen * Screen.height / Screen.width * 0.5f;
    }
}
