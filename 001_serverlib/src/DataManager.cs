/*
 * Holds one process-wide key/value store of player progress, loaded from an encrypted JSON string
 * in PlayerPrefs the first time Instance is read. Callers write with SetData and read back through
 * the GetData overloads. Nothing reaches disk until SaveData re-serializes and encrypts the whole
 * store. ProcessFetchedData merges a remote encrypted payload into the store and returns the
 * merged store, encrypted, for sending back. Wherever both sides hold integers, the merge keeps
 * the larger number.
 */
using UnityEngine;
using MiniJSON;
using System;
using System.Collections.Generic;

public class DataManager
{
	public delegate void onSyncComplete(bool success, string response );
	public onSyncComplete syncCompleteCallback;

	private static DataManager instance;

	/// <summary>
	/// SetData and MergeData always store strings, but values loaded from saved JSON keep whatever
	/// type the deserializer produced, so readers go through ToString or Convert.
	/// </summary>
	private Dictionary<string, object> mData = new Dictionary<string, object>();

	private DataManager()
	{
		if( PlayerPrefs.HasKey ("SyncedData") )
		{
			string data = PlayerPrefs.GetString("SyncedData");
			mData = Json.Deserialize(SecurityUtils.Decrypt(data)) as Dictionary<string, object>;
		}

		/* This code will transfer the old level complete/failed PlayerPrefs ints to the new JSON object.
		 * Once it has completed the player prefs completes will be removed so it only needs to run one-time
		 * for save upgrade.
		 */
		foreach(GameCardDef def in CardDefs.Instance.Gambits)
		{
			// Only positive legacy PlayerPrefs ints are merged, keeping the larger of them and the
			// stored value; this runs on every construction.
			MergeInt(def.name);
		}
        
		string[] levelnames = {"aggroai","controlai","easyai","emilyai","hardai","kingsbounty-hard","kingsbounty","level1-hard","level1","level10-hard","level10","level11-hard","level11","level12-hard","level12","level13-hard","level13","level14-hard","level14","level16-hard","level16","level17-hard","level17","level18-hard","level18","level19-hard","level19","level2-hard","level2","level20-hard","level20","level21-hard","level21","level23-hard","level23","level24-hard","level24","level25-hard","level25","level26-hard","level26","level27-hard","level27","level3-hard","level3","level4-hard","level4","level5-hard","level5","level7-hard","level7","level8-hard","level8","level9-hard","level9","mediumai","nemesis-hard","nemesis","pirates-hard","pirates","rankingai","sardius-hard","sardius","testLevel","tutorial1","tutorial2","tutorial3","tutorial4"};
		foreach(string s in levelnames)
		{
			MergeInt("levelcomplete.levels/" + s);
		}
	}

	/// <summary>
	/// The first read runs the constructor, which loads the saved store and merges the legacy
	/// PlayerPrefs ints before any caller sees it.
	/// </summary>
	public static DataManager Instance
	{
		get
		{
			if(instance == null)
				instance = new DataManager();
			return instance;
		}
	}

	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so absent keys are skipped; a legacy 3
	/// against a stored "5" leaves "5".
	/// </summary>
	private void MergeInt(string n)
	{
		if(PlayerPrefs.GetInt(n) > 0)
		{
			MergeData(n, PlayerPrefs.GetInt(n).ToString());
		}
	}

	/// <summary>
	/// A new key is added as given. For an existing key, two integers keep the larger (current "2",
	/// incoming "7" gives "7"). If either side fails to parse, the current value is left untouched.
	/// </summary>
	private void MergeData( string key, string v )
	{
		if (mData.ContainsKey (key)) {
			string cur = mData[key].ToString();
			int curInt, vInt;
			if(int.TryParse(cur, out curInt) &&
			   int.TryParse(v, out vInt))
			{
				mData[key] = Math.Max (curInt, vInt).ToString ();
			}
		}
		else {
			mData.Add(key, v);
		}
	}

	/// <summary>
	/// For null or empty input the merge is skipped, but the local store is still serialized,
	/// encrypted and returned.
	/// </summary>
	public string ProcessFetchedData( string txt )
	{
		if( !string.IsNullOrEmpty(txt) ){
			string decryptedText = SecurityUtils.Decrypt(txt);
			Dictionary<string, object> fetchedData = Json.Deserialize(decryptedText) as Dictionary<string, object>;
			foreach( KeyValuePair<string, object> fetcheditem in fetchedData )
			{
				MergeData(fetcheditem.Key, fetcheditem.Value.ToString());
			}
		}
		Debug.Log ( "Remote data merged into local one - Sending local data" );
		string jsonData = Json.Serialize(mData);
		string encrData = SecurityUtils.Encrypt(jsonData);
		return encrData;
	}

	/// <summary>
	/// Unlike MergeData, this overwrites unconditionally, even with a smaller number, and stores
	/// value.ToString(); it is in memory only until SaveData.
	/// </summary>
	public void SetData (string key, object value)
	{
		Debug.Log ("Setting data Key: " + key + " Data: \n" + value);

		if (mData.ContainsKey (key)) {
			mData[key] = value.ToString();
		}
		else {
			mData.Add (key, value.ToString());
		}
	}

	public void SaveData()
	{
		string jsonData = Json.Serialize(mData);
		string encrData = SecurityUtils.Encrypt(jsonData);

		PlayerPrefs.SetString("SyncedData", encrData);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// A missing key throws instead of returning a default. A stored "3" requested as int comes
	/// back as 3. The conversion runs twice, once for the log line and once for the result.
	/// </summary>
	public T GetData<T> (string key)
	{
		if (mData.ContainsKey (key)) {
			Debug.Log ("Getting data Key: " + key + " Data: \n" + (T) Convert.ChangeType( mData[key], typeof(T) ));
			return (T) Convert.ChangeType( mData[key], typeof(T) );
		}
		else
			throw new Exception("Requested key doesn' t exist - Requested key: " + key);
	}

	public string GetData (string key, string defaultData)
	{
		if (mData.ContainsKey (key)) {
			return mData [key].ToString ();
		} else
			return defaultData;
	}

	/// <summary>
	/// The stored value must convert to an integer, as "4" gives 4; otherwise Convert throws
	/// instead of falling back to defaultData.
	/// </summary>
	public int GetData (string key, int defaultData)
	{
		if (mData.ContainsKey (key)) {
			return Convert.ToInt32( mData [key] );
		} else
			return defaultData;
	}

	/// <summary>
	/// A missing key is a no-op.
	/// </summary>
	public void RemoveData(string key)
	{
		if(mData.ContainsKey(key))
		{
			mData.Remove(key);
		}
	}

	public bool HasData(string key)
	{
		return mData.ContainsKey (key);
	}
}
