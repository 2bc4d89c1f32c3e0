/*
 * Turns off its game object at the end of the frame in which Disable is called, not right away.
 */
using UnityEngine;
using System.Collections;

public class DisableFunc : MonoBehaviour
{
    public void Disable()
    {
        StartCoroutine(DisableNextFrame());
    }

    private IEnumerator DisableNextFrame()
    {
        yield return new WaitForEndOfFrame();
        gameObject.SetActive(false);
    }
}
