using System.Collections;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public float Strength = 0.1f;
    public float Duration = 0.2f;

    // 震屏: stronger for a higher level
    public void Shake(int level)
    {
        StartCoroutine(Shaking(Strength * (level + 1)));
    }

    private IEnumerator Shaking(float strength)
    {
        for (float t = 0; t < Duration; t += Time.deltaTime)
        {
            strength = -strength;
            transform.localPosition = Vector3.right * strength;
            yield return null;
        }

        transform.localPosition = Vector3.zero;
    }
}
