/*
 * Spins the object about the world x axis through its own position, at SpeedRotate degrees per
 * second.
 */
using UnityEngine;

public class scr_Rotator : MonoBehaviour
{
    public float SpeedRotate;
    
    void FixedUpdate()
    {
        transform.RotateAround(transform.position, new Vector3(1, 0, 0), SpeedRotate * Time.deltaTime);
    }
}
