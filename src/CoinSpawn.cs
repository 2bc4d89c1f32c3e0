/*
 * Turns off a pooled coin two seconds after each enable, and plays a bounce sound whenever it
 * collides.
 */
using UnityEngine;
using System.Collections;

public class CoinSpawn : MonoBehaviour {
        
    private void OnEnable()
    {
        // This starts on every enable, so a reused coin gets a fresh two-second life.
        StartCoroutine(DeathTimer());
    }

    private IEnumerator DeathTimer()
    {
        yield return  new WaitForSeconds(2.0f);
        gameObject.SetActive(false);
    }

    private void OnCollisionEnter2D()
    {
        AudioController.PlaySoundEffectAtLocation(transform.position, "Coin_Bounce");
    }
}
