/*
 * Raises OnHalfway, passing this component, whenever AeHalfway is called, doing nothing when
 * nothing is subscribed.
 */
using UnityEngine;

public class AnimationEventHelpers : MonoBehaviour
{
    public event EventWithSelf<AnimationEventHelpers> OnHalfway;

    public void AeHalfway()
    {
        OnHalfway?.Invoke(this);
    }
}
