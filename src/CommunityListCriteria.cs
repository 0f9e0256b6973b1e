/*
 * Holds the query parameters for one community list request: page, gender, online, vip, sort and
 * order in a string map. Awake fills every key, with page taken from PageIndex (0 on a new
 * instance) and the rest null. The getters turn stored values into the indices and labels the
 * filter panel shows. The equality operators compare two criteria by map contents, not by
 * reference.
 */
using UnityEngine;
using EvleTra;
using OKConstants;
using System.Collections.Generic;

public class CommunityListCriteria : TELSAREXBaseScriptableObject {
    public int PageIndex;
    public string SessionKey;
    public string UserId;
	public CommunityCriteriaSortType SortType;
	public Dictionary<string, string> Parameters;

	private void Awake () {
		SortType = CommunityCriteriaSortType.Login;
		Parameters = new Dictionary<string, string>();
		Parameters.Add ("page", ""+PageIndex);
		Parameters.Add ("gender", null);
		Parameters.Add ("online", null);
		Parameters.Add ("vip", null);
		Parameters.Add ("sort", null);
		Parameters.Add ("order", null);
	}

	public void OnDestroy () {
		base.OnDestroy();
	}

	/// <summary>
	/// "female" gives 0 and "male" gives 1; null, empty or any other value gives -1.
	/// </summary>
	public int GetIntValueForGender () {
		string gender = Parameters["gender"];
		if (gender == null || gender == string.Empty) {
			return -1;
		}
		if (gender == "female") {
			return 0;
		} else if (gender == "male") {
			return 1;
		} else {
			return -1;
		}
	}

	/// <summary>
	/// Any value other than "female" or "male", null included, gives the all label.
	/// </summary>
	public string GetStringValueForGender () {
		string gender = Parameters["gender"];
		if (gender == "female") {
			return "KADIN";
		} else if (gender == "male") {
			return "ERKEK";
		} else {
			return "HEPSİ";
		}
	}

	/// <summary>
	/// Only "true" gives 0; null, empty and every other value give 1.
	/// </summary>
	public int GetIntValueForOnline () {
		string online = Parameters["online"];
		if (online == null || online == string.Empty) {
			return 1;
		}
		if (online == "true") {
			return 0;
		} else {
			return 1;
		}
	}

	public string GetStringValueForOnline () {
		string online = Parameters["online"];
		if (online == null || online == string.Empty) {
			return "HEPSİ";
		}
		if (online == "true") {
			return  "ÇEVRİMİÇİ";
		} else {
			return "HEPSİ";
		}
	}

	/// <summary>
	/// Same mapping as GetIntValueForOnline: only "true" gives 0.
	/// </summary>
	public int GetIntValueForVIP () {
		string vip = Parameters["vip"];
		if (vip == null || vip == string.Empty) {
			return 1;
		}
		if (vip == "true") {
			return 0;
		} else {
			return 1;
		}
	}

	public string GetStringValueForVIP () {
		string vip = Parameters["vip"];
		if (vip == null || vip == string.Empty) {
			return "HEPSİ";
		}
		if (vip == "true") {
			return  "VIP";
		} else {
			return "HEPSİ";
		}
	}

	#region OperatorOverloading
	/// <summary>
	/// Equal when the maps have the same size, every key of the first is in the second, and each
	/// value matches by string ==; PageIndex, SortType, SessionKey and UserId are not compared, so
	/// two fresh instances are equal.
	/// </summary>
	public static bool operator ==(CommunityListCriteria firstObj, CommunityListCriteria secondObj) {
		if (ReferenceEquals(firstObj, secondObj))
		{
			return true;
		}
		if (ReferenceEquals(firstObj, null) || ReferenceEquals(secondObj, null))
		{
			return false;
		}
		if (firstObj.Parameters.Count != secondObj.Parameters.Count) {
			return false;
		}
		bool firstEqualSecond = true;
		foreach (string keyOfFirstElement in firstObj.Parameters.Keys) {
			if (!secondObj.Parameters.ContainsKey (keyOfFirstElement)) {
				firstEqualSecond = false;
			}
		}
		if (!firstEqualSecond) {
			return false;
		}
		bool secondEqualFirst = true;
		// Reading the second map by key is safe here because the key check above already returned
		// false for any missing key.
		foreach (string keyOfFirstElement in firstObj.Parameters.Keys) {
			string firstElement = firstObj.Parameters [keyOfFirstElement];
			string secondElement = secondObj.Parameters [keyOfFirstElement];
			if (firstElement != secondElement) {
				secondEqualFirst = false;
			}
		}

		return secondEqualFirst;
	}

	public static bool operator !=(CommunityListCriteria firstObj, CommunityListCriteria secondObj) {
		return !(firstObj == secondObj);
	}
	#endregion
}
