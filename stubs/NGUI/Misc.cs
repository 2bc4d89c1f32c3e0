// Stands in for NGUI's UIAnchor, UICamera, Localization and NGUITools (the few values the game sets and reads).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset = Vector2.zero;
}

public class UICamera : MonoBehaviour
{
	public static GameObject fallThrough;
}

public static class Localization
{
	public static string[] knownLanguages;
	public static string language = "English";
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}
}
