/*
 * When its Brick breaks, grants the chest reward at the chest's position and counts the break as a
 * kill.
 */
using UnityEngine;

public class Chest : MonoBehaviour 
{
	private void Start()
    {
        GetComponent<Brick>().OnBroken += OnBroken;
	}

    private void OnBroken()
    {
        GameObject.Find("GameScripts").GetComponent<GameController>().GrantChestReward(transform.position);
        LevelEndController.OnEnemyKilled();
    }
}
