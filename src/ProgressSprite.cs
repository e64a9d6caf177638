using UnityEngine;

public class ProgressSprite : MonoBehaviour
{
    public Transform barImg;
    private Vector3 maxScale;

    private Coroutine currentCoroutine;

    public float fillAmount
    {
        // Fill is width relative to the scale captured in Awake, e.g. 0.5 means half the starting
        // x scale.
        get { return scale2fill(barImg.localScale); }
        set
        {
            // Writes are dropped while the bar object is inactive.
            if (barImg.gameObject.activeSelf)
                barImg.localScale = fill2scale(value);
        }
    }

    void Awake()
    {
        maxScale = barImg.localScale;
    }

    Vector3 fill2scale(float amount)
    {
        return new Vector3(maxScale.x * amount, maxScale.y, maxScale.z);
    }

    float scale2fill(Vector3 scale)
    {
        return scale.x / maxScale.x;
    }
}
