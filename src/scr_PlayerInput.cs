/*
 * Turns horizontal mouse or touch drags into xSlide, the x movement since the last frame as a
 * fraction of screen width, and sets it to zero while nothing is pressed.
 */
using UnityEngine;

public class scr_PlayerInput : MonoBehaviour
{
    public float RotateForce = 180;
    public bool InvertControll;
    public float xSlide;
    private Vector3 MouseLastPosition;
    private Vector3 MouseDiffPosition;
    public bool isTouch;
    
    void Start()
    {
        MouseLastPosition = Input.mousePosition;
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            if (isTouch == false)
            {
                // On the first pressed frame the last position is reset, so the jump from the
                // previous release point is not counted.
                MouseLastPosition = Input.mousePosition;
            }

            setSlide();
            isTouch = true;
        }
        else
        {
            xSlide = 0;
            isTouch = false;
        }
    }

    void setSlide()
    {
        if (InvertControll)
        {
            MouseDiffPosition = (Input.mousePosition - MouseLastPosition);
        }
        else
        {
            MouseDiffPosition = (MouseLastPosition - Input.mousePosition);
        }


        // Without inversion, dragging 108 pixels left on a 1080-wide screen gives +0.1.
        xSlide = MouseDiffPosition.x / Screen.width;

        MouseLastPosition = Input.mousePosition;
    }
}
