// Stands in for the GameAnalytics plug-in (GA, GA_Queue, GA_Submit, GA_ServerFieldTypes): queues what it is given.
using System.Collections;
using System.Collections.Generic;

public static class GA
{
    public static void LogWarning(string message) { UnityEngine.Debug.LogWarning(message); }
}

public static class GA_Submit
{
    public enum CategoryType { GA_User }
}

public static class GA_Queue
{
    public static List<KeyValuePair<Hashtable, GA_Submit.CategoryType>> s_queue = new List<KeyValuePair<Hashtable, GA_Submit.CategoryType>>();

    public static void AddItem(Hashtable item, GA_Submit.CategoryType type, bool stack)
    {
        // Items only pile up in this list, whereas the GameAnalytics plug-in's queue sends its
        // items on to the GameAnalytics servers.
        s_queue.Add(new KeyValuePair<Hashtable, GA_Submit.CategoryType>(item, type));
    }
}

public static class GA_ServerFieldTypes
{
    public enum FieldType
    {
        Gender, Birth_year, Friend_Count, Ios_id, Android_id, Platform, Device, Os, OsVersion, Sdk,
        InstallPublisher, InstallSite, InstallCampaign, InstallAdgroup, InstallAd, InstallKeyword, FacebookID, AndroidAdID
    }

    public static Dictionary<FieldType, string> Fields = new Dictionary<FieldType, string>
    {
        { FieldType.Gender, "gender" }, { FieldType.Birth_year, "birth_year" }, { FieldType.Friend_Count, "friend_count" },
        { FieldType.Ios_id, "ios_id" }, { FieldType.Android_id, "android_id" }, { FieldType.Platform, "platform" },
        { FieldType.Device, "device" }, { FieldType.Os, "os" }, { FieldType.OsVersion, "os_version" }, { FieldType.Sdk, "sdk" },
        { FieldType.InstallPublisher, "install_publisher" }, { FieldType.InstallSite, "install_site" },
        { FieldType.InstallCampaign, "install_campaign" }, { FieldType.InstallAdgroup, "install_adgroup" },
        { FieldType.InstallAd, "install_ad" }, { FieldType.InstallKeyword, "install_keyword" },
        { FieldType.FacebookID, "facebook_id" }, { FieldType.AndroidAdID, "android_ad_id" }
    };
}
