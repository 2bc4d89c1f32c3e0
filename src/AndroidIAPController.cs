/*
 * Holds the product identifier strings used for in-app purchases, plus store state in static
 * fields that every instance shares. Awake registers the live component as the static instance and
 * resets m_kindle to false.
 */
using System;
using System.Collections.Generic;
using com.norvatixgames.sollavio;
using UnityEngine;
using com.amazon.device.iap.cpt;
using com.amazon.device.iap.cpt.json;
using com.amazon.device.iap;
using AmazonInAppPurchasingSample;

public class AndroidIAPController : MonoBehaviour {
    public const String FUNDERS_UNLOCK = "indie_love_bundle";
    public const String COIN_PACK = "coin_pack";

    public const String RESTART_LEVEL = "restart_level";

    public const String ONE_HIT_10 = "one_hit_10";
    public const String ONE_HIT_100 = "one_hit_100";
    public const String GATLING_GUN = "gatling_gun";

    /// <summary>
    /// Each Awake overwrites this, so the most recently awakened component is the one stored.
    /// </summary>
    static AndroidIAPController s_instance;

    /// <summary>
    /// Static and exposed read-only through isInited, so it outlives any single component and
    /// starts false.
    /// </summary>
    private static bool _isInited = false;
    private bool m_kindle;
    
	void Awake()
    {
        s_instance = this;
        m_kindle = false;
    }

    public static bool isInited
    {
        get { return _isInited; }
    }

    #region IAB

    private static bool s_initCalled = false;
    /// <summary>
    /// Static lists and dictionaries are shared by all instances and persist across scene loads.
    /// </summary>
    private static List<GameObject> s_initListeners = new List<GameObject>();

    private static List<String> s_skus = new List<string>();

    private static Dictionary<String, GoogleProductTemplate> s_amazonItems = new Dictionary<string, GoogleProductTemplate>();
    private static bool s_isAmazonListening = false;

    #endregion
}
