/*
 * Destroys its game object duration seconds after Start. Timing uses scaled time, and duration is
 * read only once, at Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DestroyAfterTime : MonoBehaviour 
{
    public float duration = 1;
        
    void Start ()
    {
        StartCoroutine(DieAfterTime(duration));	
    }

    private IEnumerator DieAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(gameObject);
    }

}
