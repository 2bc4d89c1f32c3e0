// Stands in for NGUI's interaction classes: UIButtonColor, UIButton, UIProgressBar, UISlider, UIPopupList, UIEventListener.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Disabled }

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color disabledColor = Color.grey;
	[SerializeField] Color m_defaultColor = Color.white;
	[SerializeField] bool m_init;
	[SerializeField] State m_state = State.Normal;

	public Color defaultColor
	{
		get { Init(); return m_defaultColor; }
		set { Init(); m_defaultColor = value; ForceColorUpdate(); }
	}

	// The normal colour is the widget's colour when the button is first used, as in NGUI.
	void Init()
	{
		if (m_init) return;
		m_init = true;
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) m_defaultColor = widget.color;
	}

	/// <summary>
	/// The instant flag is ignored here and the colour is set at once, whereas NGUI tweens toward
	/// the state colour unless instant is true.
	/// </summary>
	public virtual void SetState(State state, bool instant)
	{
		Init();
		m_state = state;
		ForceColorUpdate();
	}

	public void ForceColorUpdate()
	{
		Init();
		UIWidget widget = GetComponent<UIWidget>();
		if (widget == null) return;
		if (m_state == State.Hover) widget.color = hover;
		else if (m_state == State.Disabled) widget.color = disabledColor;
		else widget.color = m_defaultColor;
	}
}

public class UIButton : UIButtonColor
{
	/// <summary>
	/// These sprite names are never applied here, whereas NGUI's UIButton swaps the sprite when its
	/// state changes.
	/// </summary>
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] bool m_isEnabled = true;

	/// <summary>
	/// Only a flag is kept here; NGUI's isEnabled also reads and toggles the button's collider.
	/// </summary>
	public bool isEnabled
	{
		get { return m_isEnabled; }
		set
		{
			if (m_isEnabled == value) return;
			m_isEnabled = value;
			SetState(value ? State.Normal : State.Disabled, true);
		}
	}

	public void OnClick()
	{
		if (!m_isEnabled) return;
		EventDelegate.Execute(onClick);
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float m_value = 1f;

	public float value
	{
		get { return m_value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (m_value == v) return;
			m_value = v;
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}
}

public class UISlider : UIProgressBar
{
}

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string m_value;

	public string value
	{
		get { return m_value; }
		set
		{
			m_value = value;
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	public void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}
}
