/*
 * Animator helpers that read layer 0's current state. A state counts as playing while its
 * normalizedTime is below 1, and as finished from 1 on. For example, 0.4 is playing, 1.0 is
 * finished, and a looping state at 2.3 also reports finished. Both named checks also require the
 * current state to have that name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Pelrolor
{
    public static class ExtensionMethods
    {
        public static bool IsPlaying(this Animator animator)
        {
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
        }

        public static bool IsPlaying(this Animator animator, string stateName)
        {
            if (IsPlaying(animator))
                return animator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
            else
                return false;
        }

        public static bool IsFinished(this Animator animator, string stateName)
        {
            if (!IsPlaying(animator))
                return animator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
            else
                return false;
        }
    }
}
