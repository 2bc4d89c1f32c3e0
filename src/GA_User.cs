/*
 * Builds a table of new-user fields and queues it as one analytics item. All three NewUser
 * overloads funnel into CreateNewUser, passing null for any field they do not take. Every absent
 * value is skipped, so only supplied fields get a key, with each key's name looked up through
 * GA_ServerFieldTypes.Fields. A call that supplies nothing logs a warning and queues nothing.
 */
using System;
using System.Collections;
using LitJson;

/// <summary>
/// Class for sending new user information. Calls to any method in this class will queue a message to be sent.
/// </summary>
public class GA_User {
	/// <summary>
	/// Unknown adds no gender field at all; Male and Female are sent as the characters 'M' and 'F'.
	/// </summary>
	public enum Gender {
		Unknown = 0,
		Male    = 1,
		Female  = 2
	}

	/// <summary>
	/// Inform the server of a new user
	/// </summary>
	/// <param name="gender">
	/// A <see cref="GA_User.Gender"/>
	/// </param>
	/// <param name="birth_year">
	/// A <see cref="System.Nullable<System.Int32>"/>
	/// </param>
	/// <param name="friend_count">
	/// A <see cref="System.Nullable<System.Int32>"/>
	/// </param>
	public void NewUser(Gender gender, Nullable<int> birth_year, Nullable<int> friend_count)
	{
		// Every string field is null here, so NewUser(Gender.Unknown, null, null) produces an
		// empty table and is dropped with the warning below.
		CreateNewUser(gender, birth_year, friend_count, null, null, null, null, null, null, null, null, null, null, null,
                      null, null, null, null);
	}
	
	// New user with iOS and + Android
	public void NewUser(Gender gender, Nullable<int> birth_year, Nullable<int> friend_count, string ios_id, string android_id, string platform, string device, string os, string osVersion, string sdk, string android_adID)
	{
		// The install attribution fields and facebookID are passed as null, while android_adID
		// still goes through as the last argument.
		CreateNewUser(gender, birth_year, friend_count, ios_id, android_id, platform, device, os, osVersion, sdk, null, null, null, null, null, null, null, android_adID);
	}
	
	public void NewUser(Gender gender, Nullable<int> birth_year, Nullable<int> friend_count, string ios_id, string android_id, string platform, string device, string os, string osVersion, string sdk, string installPublisher, string installSite, string installCampaign, string installAdgroup, string installAd, string installKeyword, string facebookID, string android_adID)
	{
		CreateNewUser(gender, birth_year, friend_count, ios_id, android_id, platform, device, os, osVersion, sdk, installPublisher, installSite, installCampaign, installAdgroup, installAd, installKeyword, facebookID, android_adID);
	}
	
	/// <summary>
	/// Create a new user with the given parameters
	/// </summary>
	private void CreateNewUser(Gender gender, Nullable<int> birth_year, Nullable<int> friend_count, string ios_id, string android_id, string platform, string device, string os, string osVersion, string sdk, string installPublisher, string installSite, string installCampaign, string installAdgroup, string installAd, string installKeyword, string facebookID, string android_adID)
	{		
		// A birth year of 0 is treated like null and left out, but a friend count of 0 is kept.
		// Numbers are stored as strings, so a friend_count of 25 becomes "25".
		Hashtable eventData = new Hashtable();	
		// get gender
		if(gender == Gender.Male)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Gender], 'M');
		else if(gender == Gender.Female)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Gender], 'F');	
		// get birthyear
		if(birth_year.HasValue && birth_year != 0)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Birth_year], birth_year.ToString());		
		// add friend count
		if(friend_count.HasValue)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Friend_Count], friend_count.ToString());
		// Strings are checked only against null, so an empty string is still added as a field.
		if(ios_id != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Ios_id], ios_id);
		if(android_id != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Android_id], android_id);
		if(platform != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Platform], platform);
		if(device != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Device], device);
		if(os != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Os], os);
		if(osVersion != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.OsVersion], osVersion);
		if(sdk != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Sdk], sdk);
		if(installPublisher != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallPublisher], installPublisher);
		if(installSite != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallSite], installSite);
		if(installCampaign != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallCampaign], installCampaign);
		if(installAdgroup != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallAdgroup], installAdgroup);
		if(installAd != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallAd], installAd);
		if(installKeyword != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.InstallKeyword], installKeyword);
		if(facebookID != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.FacebookID], facebookID);
		if(android_adID != null)
			eventData.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.AndroidAdID], android_adID);
		
		// Only reached when no gender, numbers or strings were supplied.
		if (eventData.Count == 0) {
			GA.LogWarning("GA: No data to send with NewUser event; event will not be added to queue");
			return;
		}
		
		// Each call that gets this far adds exactly one item under the GA_User category.
		GA_Queue.AddItem(eventData, GA_Submit.CategoryType.GA_User, false);
	}
}
