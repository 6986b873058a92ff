/*
 * Gets the push registration id and sets an alias with tags, both through static methods on the
 * activity class.
 */
using UnityEngine;

public class AndroidPNHelper
{
	public static string GetRegistrationId()
	{
		return AndroidBridge.ActivityClassCaller.CallStatic<string>("remotepushGetRegistrationId");
	}

	public static void SetAliasWithTags(string alias, string[] tags)
	{
		Utils.AssertNotNull(alias);
		Utils.AssertNotNull(tags);
		
		// The alias goes first and the tags follow, so alias "a" with tags {"x","y"} becomes
		// {"a","x","y"}.
		string[] apntags = new string[tags.Length + 1];
		apntags[0] = alias;
		System.Array.Copy(tags, 0, apntags, 1, tags.Length);

		AndroidBridge.ActivityClassCaller.CallStatic("remotepushSetAliasWithTags", AndroidBridge.WrapCSharpStringArgs(apntags));
	}
}
