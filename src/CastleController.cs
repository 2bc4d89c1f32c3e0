/*
 * Replaces the castle under this object with a new instance of a prefab, sends a difficulty to
 * every object inside it, and triggers win reactions. Spawning is delayed by one frame after the
 * old castle is destroyed, and StopAllCoroutines drops a pending spawn so only the latest request
 * builds. VictoryCelebration sets a flag that runs at once if a castle exists, or otherwise after
 * the next spawn finishes.
 */
using UnityEngine;
using System.Collections;

public class CastleController : MonoBehaviour {

	private GameObject m_castle;
	
	private bool m_celebrate;
	
	public void SpawnCastle(GameObject castlePrefab, int difficulty) {
		StopAllCoroutines();
		StartCoroutine(DelayedCastleSpawn(castlePrefab, difficulty));
	}
	
	IEnumerator DelayedCastleSpawn(GameObject castlePrefab, int difficulty) {
		if(m_castle != null) {
			Destroy(m_castle);
		}
		// The wait gives Destroy, which Unity defers to the end of the frame, time to remove the
		// old castle before the new one appears.
		yield return null;
		m_castle = (GameObject)Instantiate(castlePrefab);
		m_castle.transform.parent = transform;
		m_castle.transform.localPosition = Vector3.zero;
		// Runs before the celebration, so winners react with the new difficulty already applied.
		recursiveDifficultyUpdate(m_castle.transform, difficulty, 0);
		InternalCelebration();
	}
	
	public void VictoryCelebration() {
		m_celebrate = true;
		if(m_castle != null) {
			InternalCelebration();
		}
	}
	private void InternalCelebration() {
		if(m_celebrate) {
			// Cleared first, so one victory triggers one celebration.
			m_celebrate = false;
			Prince[] princes = FindObjectsOfType<Prince>();
			if(princes != null) {
				foreach(Prince prince in princes) {
					prince.OnWin();
				}
			}
			Mistress[] mistresses = FindObjectsOfType<Mistress>();
			if(mistresses != null) {
				foreach(Mistress mistress in mistresses) {
					mistress.OnWin();
				}
			}
		}
	}
	
	private void recursiveDifficultyUpdate(Transform focus, int difficulty, int depth) {
			// Visits the root and then each descendant depth-first. Objects without a
			// SetDifficulty receiver are skipped silently.
			focus.gameObject.SendMessage("SetDifficulty", difficulty, SendMessageOptions.DontRequireReceiver);
			foreach(Transform transform in focus.transform) {
				recursiveDifficultyUpdate(transform, difficulty, depth + 1);
			}
	}
	
	private void placeRandoms() {
	}
	
	public void ClearCastle() {
		Destroy(m_castle);
	}
}
