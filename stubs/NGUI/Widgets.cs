// Stands in for NGUI's UIRect, UIWidget, UILabel, UISprite, UITexture and UIPanel (values only, no drawing).
using System;
using UnityEngine;

public class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public float relative;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public virtual float alpha { get { return 1f; } set { } }

	/// <summary>
	/// UpdateAnchors does nothing in this stub, unlike NGUI, which moves the rect to follow its
	/// anchors.
	/// </summary>
	public void UpdateAnchors() { }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public override float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
}

public class UIPanel : UIRect
{
	[SerializeField] float m_alpha = 1f;

	public override float alpha { get { return m_alpha; } set { m_alpha = value; } }
}
