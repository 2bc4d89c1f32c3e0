/*
 * Switches the visible chapter background among three preset objects and turns the cloud layer on
 * or off with it. SetBackground records the new type. When Awake found a GameUI, it gives that UI
 * the chapter title and the OnBGChange callback, so the swap happens when the UI calls back. With
 * no UI, the swap runs at once. Init forces a refresh of the current type even when it has not
 * changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundController : MonoBehaviour 
{
    public enum BACKGROUND_TYPES
    {
        MOUNTAINS,
        BEACH,
        COSMIC,
    }

    /// <summary>
    /// Every enum value needs an entry here, or the lookup in SetBackground throws a
    /// KeyNotFoundException whenever the UI is present.
    /// </summary>
    private static readonly Dictionary<BACKGROUND_TYPES, string> m_chapterTitles = new Dictionary<BACKGROUND_TYPES, string>
    {
        { BACKGROUND_TYPES.MOUNTAINS, "Chapter 1\n\nVengeance Valley" },
        { BACKGROUND_TYPES.BEACH, "Chapter 2\n\nBeatdown Beach" },
        { BACKGROUND_TYPES.COSMIC, "Chapter Infinity\n\nComeuppance Cosmos" },
    };
    
    private BACKGROUND_TYPES m_currentType;

    public BACKGROUND_TYPES Current { get { return m_currentType; } }

    public GameObject m_clouds;

    public GameObject m_mountainBack;
    public GameObject m_beachBack;
    public GameObject m_cosmicBack;

    private GameUI m_ui;

    private void Awake()
    {
        m_ui = Utils.SafeGetComponent<GameUI>("GameScripts");
    }

    public void Init()
    {
        // Forcing skips the same-type check, so the first call still works even though
        // m_currentType already holds its default, MOUNTAINS.
        SetBackground(m_currentType, true);
    }

    public void SetBackground(BACKGROUND_TYPES type, bool forceUpdate = false)
    {
        if (forceUpdate || m_currentType != type)
        {
            m_currentType = type;

            if (m_ui != null)
            {
                Debug.Log("title shown");
                m_ui.ShowChapterTitle(m_chapterTitles[type], OnBGChange, forceUpdate);
            }
            else
            {
                OnBGChange();
            }
        }
    }

    private void OnBGChange()
    {
        // All three backgrounds are hidden first so only the one chosen below stays active; COSMIC
        // is the only type that also hides the clouds.
        m_mountainBack.SetActive(false);
        m_beachBack.SetActive(false);
        m_cosmicBack.SetActive(false);

        switch (m_currentType)
        {
            case BACKGROUND_TYPES.MOUNTAINS:
                m_mountainBack.SetActive(true);
                m_clouds.SetActive(true);
                break;
            case BACKGROUND_TYPES.BEACH:
                m_beachBack.SetActive(true);
                m_clouds.SetActive(true);
                break;
            case BACKGROUND_TYPES.COSMIC:
                m_cosmicBack.SetActive(true);
                m_clouds.SetActive(false);
                break;
        }
    }
}
