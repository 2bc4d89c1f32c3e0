/*
 * Pans and zooms an orthographic camera inside a world-space rectangle, driven by drag events,
 * two-finger pinch, the mouse wheel, or a tweened pan. Start makes this object the UICamera
 * fall-through target so drags not caught by a widget arrive at OnDrag. Each manual move goes
 * through RestrictToBounds, which clamps size and then position and sends the actual movement to
 * scroll listeners as "OnScroll". While m_autoPan is set, drag, pinch and wheel input are ignored,
 * and Update instead reports each frame's tweened movement. PanToPosition sets the flag, and the
 * position tween's finish callback clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraDrag : MonoBehaviour 
{
	
	public float m_yMin;
	public float m_yMax;
	public float m_xMin;
	public float m_xMax;
	public float m_minSize = 16;
	
	private Vector3 m_startPos;
	private Vector3 m_prevPos;
	public bool m_autoPan;
	
	/// <summary>
	/// Listeners are never removed. Destroyed ones compare equal to null and are skipped.
	/// </summary>
	private List<GameObject> m_scrollListeners = new List<GameObject>();
	
	void Start() {
		UICamera.fallThrough = gameObject;
		m_startPos = transform.position;
		m_prevPos = m_startPos;
	}
	void Update() {
		if(m_autoPan) {
			Vector3 delta = transform.position - m_prevPos;
			Vector2 delta2 = new Vector2(delta.x, delta.y);
			foreach(GameObject listener in m_scrollListeners) {
				if(listener != null) {
					listener.SendMessage ("OnScroll", delta2, SendMessageOptions.DontRequireReceiver);
				}
			}
			
		} else if(Input.touchCount == 2 &&
		          Input.GetTouch(0).phase == TouchPhase.Moved &&
		          Input.GetTouch(1).phase == TouchPhase.Moved) {
			//pinch zoom
			Vector2 touchZero = Input.GetTouch(0).position;
			Vector2 touchOne = Input.GetTouch(1).position;
			Vector2 diff = touchZero - touchOne;
			// The finger separation a frame ago is rebuilt by subtracting each touch's
			// deltaPosition. Spreading the fingers by 10 px gives a delta of +10, which OnZoom
			// turns into a size 2 smaller, that is, a zoom in.
			Vector2 diffPrev = (touchZero - Input.GetTouch(0).deltaPosition) - (touchOne - Input.GetTouch(1).deltaPosition);
			float delta = diff.magnitude - diffPrev.magnitude;
			OnZoom(delta);
		} else {
			//mouse wheel?
			float wheel = Input.GetAxis("Mouse ScrollWheel");
			if(wheel != 0) {
				// Scaled to match pinch pixels: a wheel step of 0.1 becomes delta 10, so the size
				// shrinks by 2.
				OnZoom(wheel * 100);
			}
		}
		// Recorded every frame, so the auto-pan branch reports only one frame's tween movement.
		m_prevPos = transform.position;
	}
	
	public void addScrollListener(GameObject listener) {
		m_scrollListeners.Add(listener);
	}
	
	public void OnDrag(Vector2 delta) {
		if(m_autoPan) {
			return;
		}
		
		var cam = camera;
		Vector3 pos = transform.position;
		// World units per horizontal screen pixel: size is half the view height, times aspect
		// gives half the width, doubled gives the full width. With size 16, aspect 1.5 and width
		// 960 this is 48/960 = 0.05.
		float pixelSize = camera.orthographicSize * camera.aspect * 2 / Screen.width;
		
		// Negated so the world follows the finger while the camera moves the opposite way.
		delta *= -pixelSize;
		
		pos.x += delta.x;
		pos.y += delta.y;
		RestrictToBounds(pos, cam.orthographicSize);
	}
	
	public void OnZoom(float delta) {
		var cam = camera;
		float nextSize = cam.orthographicSize;
        // A positive delta lowers the size and zooms in. ZoomIn's 5 lowers it by 1, and ZoomOut's
        // -5 raises it by 1.
        RestrictToBounds(transform.position, nextSize + delta * -0.2f);
	}
	public void ZoomOut() {
		OnZoom(-5);
	}
	public void ZoomIn() {
		OnZoom(5);
	}
	
	private void RestrictToBounds(Vector3 nextPos, float camSize) {
		Vector3 currentPos = transform.position;		
		camSize = RestrictZoom (camSize);
		nextPos = RestrictPos(nextPos, camSize);
		// Worked out from the clamped position before it is applied, so listeners get the real
		// movement, which is zero when pressed against a bound.
		Vector2 delta = new Vector2(nextPos.x - currentPos.x, nextPos.y - currentPos.y);
		transform.position = nextPos;
		camera.orthographicSize = camSize;
		foreach(GameObject listener in m_scrollListeners) {
			if(listener != null) {
					listener.SendMessage ("OnScroll", delta, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// The size is capped so the view height (2 × size) fits between m_yMin and m_yMax, and then
	/// floored at m_minSize, so the minimum wins when the range is too small. With a range of
	/// 0..40, a request of 25 becomes 20, and a request of 10 becomes 16.
	/// </summary>
	private float RestrictZoom(float camSize) {
		if(camSize * 2 > m_yMax - m_yMin) {
			camSize = (m_yMax - m_yMin) / 2;
		}
		if(camSize < m_minSize) {
			camSize = m_minSize;
		}
		return camSize;
	}

	private Vector3 RestrictPos(Vector3 nextPos, float camSize) {
		if(camSize * 2 > m_yMax - m_yMin) {
			camSize = (m_yMax - m_yMin) / 2;
		}
		if(camSize < m_minSize) {
			camSize = m_minSize;
		}
		// Half the view width is camSize × aspect. With m_xMin 0, size 16 and aspect 1.5, an x of
		// 10 is pushed to 24. When the view is wider than the range, the min-side check wins
		// because of the else-if.
		if(nextPos.x - camSize * camera.aspect < m_xMin) {
			nextPos.x = m_xMin + camSize * camera.aspect;
		} else if(nextPos.x + camSize * camera.aspect > m_xMax) {
			nextPos.x = m_xMax - camSize * camera.aspect;
		}
		if(nextPos.y - camSize < m_yMin) {
			nextPos.y = m_yMin + camSize;
		} else if(nextPos.y + camSize > m_yMax) {
			nextPos.y = m_yMax - camSize;
		}
		// Keeps the camera's current depth whatever z the caller passed.
		nextPos.z = transform.position.z;
		return nextPos;
	}
	
	public void OnClick() {
	}
	
	/// <summary>
	/// The target is clamped first so both tweens end inside the bounds. Only the position tween
	/// carries the finish callback, and both tweens share the same duration.
	/// </summary>
	public void PanToPosition(Vector3 pos, float duration, float camSize, bool ignoreTimeScale = true) {
		m_autoPan = true;
		camSize = RestrictZoom(camSize);
		pos = RestrictPos(pos, camSize);
		TweenPosition tw = TweenPosition.Begin(gameObject, duration, pos);
		tw.ignoreTimeScale = ignoreTimeScale;
		EventDelegate.Add(tw.onFinished, OnPanFinished);
		tw.method = UITweener.Method.EaseInOut;
		TweenOrthoSize tw2 = TweenOrthoSize.Begin(gameObject, duration, camSize);
		tw2.ignoreTimeScale = ignoreTimeScale;
		tw2.method = UITweener.Method.EaseInOut;
	}
	
	protected void OnPanFinished() {
		m_autoPan = false;
	}
	
	
}
