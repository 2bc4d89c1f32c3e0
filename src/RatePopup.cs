/*
 * Holds only the RateResult enum with its two outcomes.
 */
using UnityEngine;

public class RatePopup : MonoBehaviour
{
    public enum RateResult
    {
        RATED,
        NO_THANKS
    }
}
