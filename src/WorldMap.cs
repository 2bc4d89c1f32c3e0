/*
 * Awake gives each level button a click handler that reports the button's index through
 * OnLevelChanged. SetCurrentLevel moves the marker onto the button for the given level, enables
 * only buttons up to maxLevel, and then calls onDone.
 */
using UnityEngine;

// The level-select map: one button per brick, a marker on the current one.
public class WorldMap : MonoBehaviour
{
    public UIButton[] m_levelButtons;
    public Transform m_marker;

    public System.Action<int> OnLevelChanged;

    void Awake()
    {
        for (int i = 0; i < m_levelButtons.Length; i++)
        {
            // A for-loop variable is shared across iterations, so capturing i would make every
            // button report m_levelButtons.Length. The copy gives each delegate its own index.
            int level = i;
            UIEventListener.Get(m_levelButtons[i].gameObject).onClick += delegate(GameObject go) { OnLevelClicked(level); };
        }
    }

    void OnLevelClicked(int level)
    {
        if (OnLevelChanged != null)
        {
            OnLevelChanged(level);
        }
    }

    public void SetCurrentLevel(int level, int maxLevel, System.Action onDone)
    {
        if (m_levelButtons.Length > 0)
        {
            // Clamping keeps the marker on a real button: level 12 with 10 buttons lands on index
            // 9, and -1 lands on index 0.
            int current = Mathf.Clamp(level, 0, m_levelButtons.Length - 1);
            m_marker.position = m_levelButtons[current].transform.position;
        }

        for (int i = 0; i < m_levelButtons.Length; i++)
        {
            // maxLevel is an index, so maxLevel 2 enables buttons 0 to 2, and a negative value
            // disables every button.
            m_levelButtons[i].isEnabled = i <= maxLevel;
        }

        if (onDone != null)
        {
            onDone();
        }
    }
}
