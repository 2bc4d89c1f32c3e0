/*
 * Fills the attached popup list with the known localization languages and selects the current one.
 * Choosing an item writes it back as the active language. If no languages are known, the authored
 * items stay, but the change handler is still attached.
 */
using UnityEngine;

/// <summary>
/// Language selection list.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
    UIPopupList mList;
    
    void Start ()
    {
        mList = GetComponent<UIPopupList>();

        if (Localization.knownLanguages != null)
        {
            mList.items.Clear();
            
            for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
            {
                    mList.items.Add(Localization.knownLanguages[i]);
            }
            mList.value = Localization.language;
        }
        EventDelegate.Add(mList.onChange, OnChange);
    }

    void OnChange () { Localization.language = UIPopupList.current.value; }
}
