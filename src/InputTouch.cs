using UnityEngine;
using System;

public enum TouchDirection
{
    Left,
    Right
}

/// <summary>
/// Raises OnTouchedDown on each touch-down, by the half of the screen touched.
/// </summary>
public class InputTouch : MonoBehaviour
{
    public static Action<TouchDirection> OnTouchedDown;

    void Update()
    {
        // GetMouseButtonDown(0) also carries touches.
        if (Input.GetMouseButtonDown(0) && OnTouchedDown != null)
        {
            OnTouchedDown(Input.mousePosition.x < Screen.width / 2 ? TouchDirection.Left : TouchDirection.Right);
        }
    }
}
