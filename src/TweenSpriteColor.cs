/*
 * Tweens a color on whichever targets it finds on its GameObject: an NGUI widget, a
 * SpriteRenderer, the renderer's material or a light. Cache looks the targets up once. The value
 * property reads from the first target found and writes to all of them, and OnUpdate sets it to
 * the blend of from and to at the tween factor.
 */
using UnityEngine;

/// <summary>
/// Tween the sprite's color.
/// </summary>

[AddComponentMenu("NGUI/Tween/Tween Sprite Color")]
public class TweenSpriteColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	bool mCached = false;
	UIWidget mWidget;
	SpriteRenderer mSprite;
	Material mMat;
	Light mLight;

	void Cache ()
	{
		mCached = true;
		mWidget = GetComponent<UIWidget>();
		mSprite = GetComponent<SpriteRenderer>();

		// The material is used only when there is no SpriteRenderer; reading renderer.material
		// gives this object its own material instance.
		if (mSprite == null)
		{
			Renderer ren = renderer;
			if (ren != null) mMat = ren.material;
		}
		mLight = light;

		// A child widget is searched for only when nothing usable is on this object.
		if (mWidget == null && mSprite == null && mMat == null && mLight == null)
			mWidget = GetComponentInChildren<UIWidget>();
	}

	[System.Obsolete("Use 'value' instead")]
	public Color color { get { return this.value; } set { this.value = value; } }

	/// <summary>
	/// Tween's current value.
	/// </summary>

	public Color value
	{
		get
		{
			if (!mCached) Cache();
			if (mWidget != null) return mWidget.color;
			if (mSprite != null) return mSprite.color;
			if (mLight != null) return mLight.color;
			if (mMat != null) return mMat.color;
			// Black is returned when there is no target.
			return Color.black;
		}
		set
		{
			if (!mCached) Cache();

			if (mWidget != null) mWidget.color = value;
			if (mSprite != null) mSprite.color = value;

			if (mMat != null) mMat.color = value;

			if (mLight != null)
			{
				mLight.color = value;
				// The light switches off when its color is near black, that is, when r, g and b
				// sum to 0.01 or less.
				mLight.enabled = (value.r + value.g + value.b) > 0.01f;
			}
		}
	}

	/// <summary>
	/// Tween the value.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public TweenSpriteColor Begin (GameObject go, float duration, Color color)
	{
		TweenSpriteColor comp = UITweener.Begin<TweenSpriteColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;

		// A zero or negative duration applies the target color at once and disables the tween
		// instead of animating it.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	[ContextMenu("Set 'From' to current value")]
	public override void SetStartToCurrentValue () { from = value; }

	[ContextMenu("Set 'To' to current value")]
	public override void SetEndToCurrentValue () { to = value; }

	[ContextMenu("Assume value of 'From'")]
	void SetCurrentValueToStart () { value = from; }

	[ContextMenu("Assume value of 'To'")]
	void SetCurrentValueToEnd () { value = to; }
}
