/*
 * Makes a copy of a label prefab with the given text and places it either at a world position
 * under this object or at a local offset under a given UI parent. It then tweens the copy upward
 * and down to zero alpha over m_duration, and destroys it when the fade ends. Both static entry
 * points go through the instance that Awake stores, and they do nothing while no instance exists.
 */
using UnityEngine;

// Shows a label that rises and fades away, over the world or over the interface.
public class FloatingText : MonoBehaviour
{
    protected static FloatingText s_instance;

    public GameObject m_textPrefab;     // An object with a UILabel.
    public float m_duration = 1.0f;
    public float m_worldRise = 2.0f;
    public float m_uiRise = 60.0f;

    void Awake()
    {
        s_instance = this;
    }

    public static void ShowTextAtWorldPos(string text, Vector3 worldPos)
    {
        if (s_instance)
        {
            GameObject go = s_instance.Spawn(text, s_instance.transform);
            go.transform.position = worldPos;
            s_instance.Rise(go, s_instance.m_worldRise);
        }
    }

    public static void ShowTextOverUI(string text, Vector3 offset, Transform parent, int size = 30)
    {
        if (s_instance)
        {
            GameObject go = s_instance.Spawn(text, parent);
            go.transform.localPosition = offset;
            go.GetComponent<UILabel>().fontSize = size;
            s_instance.Rise(go, s_instance.m_uiRise);
        }
    }

    GameObject Spawn(string text, Transform parent)
    {
        GameObject go = (GameObject)Instantiate(m_textPrefab);
        go.transform.parent = parent;
        // Setting the parent keeps the world scale, so the local scale is set back to the prefab's
        // afterwards and the label keeps the prefab's size relative to its new parent.
        go.transform.localScale = m_textPrefab.transform.localScale;
        go.GetComponent<UILabel>().text = text;
        return go;
    }

    void Rise(GameObject go, float height)
    {
        // The tween moves localPosition, so the height is in the parent's units: m_worldRise under
        // this object, m_uiRise under the UI parent. Both tweens ignore time scale, so labels
        // still rise and fade while time is scaled to zero.
        TweenPosition move = TweenPosition.Begin(go, m_duration, go.transform.localPosition + Vector3.up * height);
        move.ignoreTimeScale = true;
        TweenAlpha fade = TweenAlpha.Begin(go, m_duration, 0);
        fade.ignoreTimeScale = true;
        // This is added as a one-shot and the move uses the same duration, so the object is
        // destroyed once, when both tweens end.
        EventDelegate.Add(fade.onFinished, delegate() { Destroy(go); }, true);
    }
}
