using UnityEngine;

public class ParticleLayerFix : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		particleSystem.renderer.sortingLayerName = "Pareticles";
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
