/*
 * On click, sets the target active or inactive according to state; with no target assigned, the
 * click does nothing.
 */
using UnityEngine;

/// <summary>
/// Simple script that can activate or deactivate the specified target game object.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
    public GameObject target;
    public bool state = true;

    void OnClick ()
    {
        if (target != null) NGUITools.SetActive(target, state);
    }
}
