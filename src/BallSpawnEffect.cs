/*
 * Each frame, destroys the whole spawn effect object once its visual root is inactive and its
 * audio timeline also reports finished.
 */
using UnityEngine;

public class BallSpawnEffect : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public AudioSourceTimeLine AudioSourceTimeLine;
    public GameObject EffectRoot;

    void Start()
    {
        
    }

    void Update()
    {
        if (EffectRoot.activeSelf == false)
        {
            if (AudioSourceTimeLine.Finished)
            {
                Destroy(gameObject);
            }
        }
    }
}
