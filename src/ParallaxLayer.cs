/*
 * Moves a background layer with camera drags, scaled per axis: with a factor of 0.5, a drag of 2
 * moves the layer 1.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour
{
	public float m_factor;
	public float m_yFactor;
	
	// Use this for initialization
	void Start () {
	    
        GameObject camera = GameObject.Find("Main Camera");
        CameraDrag dragComponent = camera.GetComponent<CameraDrag>();
        dragComponent.addScrollListener(gameObject);
	}
	
	public void OnScroll(Vector2 delta)
	{
		transform.Translate(delta.x * m_factor, delta.y * m_yFactor, 0);
	}
}
