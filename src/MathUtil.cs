using UnityEngine;

public static class MathUtil
{
    ///<summary>
    /// remaps a value from one range to another
    ///</summary>
    ///<param name="value">The value to be remaped</param>
    ///<param name="originalLow">Range where the value is.</param>
    ///<param name="originalHigh">Range where the value is</param>
    ///<param name="newLow">Range where the value wants to go.</param>
    ///<param name="newHigh">Range where the value wants to go</param>
    public static float Remap(float value, float originalLow, float originalHigh, float newLow, float newHigh)
    {
        // Linear and unclamped: 5 mapped from 0..10 to 0..100 gives 50. Equal originalLow and
        // originalHigh divide by zero.
        return newLow + (value - originalLow) * (newHigh - newLow) / (originalHigh - originalLow);
    }
}
