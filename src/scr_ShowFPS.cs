/*
 * Shows frames per second, rounded up, from a smoothed frame time.
 */
using UnityEngine;

public class scr_ShowFPS : MonoBehaviour
{
    public UnityEngine.UI.Text fpsText;
    public float deltaTime;

    void Update()
    {
        // Each frame moves the average 10% toward the latest frame time, which damps jitter in the
        // readout.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float fps = 1.0f / deltaTime;
        fpsText.text = Mathf.Ceil(fps).ToString();
    }
}
