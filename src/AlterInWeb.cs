/*
 * Adjusts an NGUI element once, on Awake, and only when m_applyInWeb is set. It then does the
 * first enabled option of three, checked in this order: deactivate the GameObject, replace all
 * four anchors of its UIRect, or override its UIWidget size.
 */
using UnityEngine;

public class AlterInWeb : MonoBehaviour
{
	
  //--------------------------------------------------------------------
  //public vars
  public bool m_applyInWeb;
  public bool m_applyInGoogle;
  public bool m_applyInAmazon;
	
	public bool m_disable;
	
	public bool m_alterAnchor;
  public UIRect.AnchorPoint m_leftAnchor = new UIRect.AnchorPoint(0.0f);
	public UIRect.AnchorPoint m_rightAnchor = new UIRect.AnchorPoint(1.0f);
	public UIRect.AnchorPoint m_bottomAnchor = new UIRect.AnchorPoint(0.0f);
	public UIRect.AnchorPoint m_topAnchor = new UIRect.AnchorPoint(1.0f);
  
  public bool m_alterDimension;
  public int m_width = 100;
  public int m_height = 100;
  
  // Use this for initialization
  void Awake()
  {
		if (m_applyInWeb)
		{
			ApplyAlter();
		}
  }
  
  /// <summary>
  /// The branches are exclusive. With m_disable and m_alterAnchor both set, the object is only
  /// deactivated; with anchor and dimension both set, only the anchors change.
  /// </summary>
  private void ApplyAlter()
  {
    if (m_disable)
    {
      gameObject.SetActive(false);
    }
    else if (m_alterAnchor)
    {
      UIRect rect = gameObject.GetComponent<UIRect>();
      // A missing UIRect or UIWidget makes the matching branch do nothing.
      if (rect != null)
      {
				rect.leftAnchor = m_leftAnchor;
				rect.rightAnchor = m_rightAnchor;
				rect.bottomAnchor = m_bottomAnchor;
				rect.topAnchor = m_topAnchor;
        rect.UpdateAnchors();
      }
    }
    else if (m_alterDimension)
    {
      UIWidget widget = gameObject.GetComponent<UIWidget>();
      if (widget != null)
      {
        // A zero or negative size leaves that side unchanged; e.g. width 0 with height 50 changes
        // only the height.
        if (m_width > 0)
        {
          widget.width = m_width;
        }
        
        if (m_height > 0)
        {
          widget.height = m_height;
        }
        widget.UpdateAnchors();
      }
    }
  }
}
