/*
 * A coroutine that jitters this object's local x and y by up to magnitude for a new random offset
 * each frame. After duration seconds it puts the object back at its starting local position.
 */
using System.Collections;
using UnityEngine;

public class scr_CameraShake : MonoBehaviour
{
    public IEnumerator Shake(float duration, float magnitude)
    {
        Vector3 StartPosition = transform.localPosition;
        float Elapsed = 0;

        while (Elapsed < duration)
        {
            transform.localPosition = StartPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * magnitude;
            Elapsed += Time.deltaTime;
            yield return null;
        }

        transform.localPosition = StartPosition;
    }
}
