/*
 * Base for dialogs that play one NGUI tween to appear and another to disappear. When each tween
 * finishes it calls the virtual OnShown or OnHidden hook, which subclasses override.
 */
using UnityEngine;

public class Dialog : MonoBehaviour
{
  public UITweener m_showTween;
  public UITweener m_hideTween;
  public bool m_destroyWhenHidden;
  public bool m_showCloseButton = true;
  
  protected virtual void Awake()
  {
    if (!m_showCloseButton)
    {
      // Needs a direct child named CloseButton; when FindChild returns null, this line throws.
      transform.FindChild("CloseButton").gameObject.SetActive(false);
    }
  }

  // Use this for initialization
  void Start ()
  {
	
	}
	
	// Update is called once per frame
	void Update ()
  {
	
	}
  
  public void Show ()
  {
    m_showTween.AddOnFinished(new EventDelegate(this, "OnShown"));
    m_showTween.PlayForward();
  }
  
  public virtual void OnShown()
  {

  }
  
  public void Hide()
  {
    m_hideTween.AddOnFinished(new EventDelegate(this, "OnHidden"));
    m_hideTween.PlayForward();
  }
  
  public virtual void OnHidden()
  {
    if (m_destroyWhenHidden)
    {
      Destroy(this.gameObject);
    }
  }
}
