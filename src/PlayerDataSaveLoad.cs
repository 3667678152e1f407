/*
 * Keeps the player's progress, the highest cleared level plus one bit per cleared level, in a
 * lazily created singleton that reads and writes one encrypted JSON file. The constructor loads
 * the file if it exists, or starts blank, then upgrades old saves that lack per-level bits.
 * SetClearedLevel changes the data and saves at once. Saving serializes with JsonUtility and
 * encrypts with a key and IV derived from the password and SALT. When a write fails, an Android
 * internal folder is found and remembered in PlayerPreferences, and GetPersistentDataPath then
 * sends every later read and write there.
 */
using System.IO; 
using UnityEngine; 
using System.Security.Cryptography; 
using System.Text;
using System;  

public class PlayerDataSaveLoad {

	/// <summary>
	/// Fixed-size slot arrays; the constants below name which slot holds which value, and the 50
	/// bytes give room for 400 level bits.
	/// </summary>
	private class PlayerData{
		private const int PLAYERDATA_SIZE = 50;

		public int[] integers = new int[PLAYERDATA_SIZE]; 
		public float[] floats = new float[PLAYERDATA_SIZE]; 
		public bool[] bools = new bool[PLAYERDATA_SIZE]; 
		public byte[] bytes = new byte[PLAYERDATA_SIZE]; 
		public string[] strings = new string[PLAYERDATA_SIZE]; 
	}

	private static PlayerDataSaveLoad m_instance;
	private static readonly byte[] SALT = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
	private static readonly string password = "YOUR_PASSWORD_HERE";

	private const int int_LastClearedLevelBuildIndex = 0; 

	private const int bool_SaveEachLevelClearedStatusPatchApplied = 0; 

	private PlayerData playerData; 

	private const string PlayerDataFileName = "PlayerData"; 

    public static PlayerDataSaveLoad Instance
    {
        get
        {   
            return m_instance ?? (m_instance = new PlayerDataSaveLoad());
        }
    }

    private PlayerDataSaveLoad()
    { 
		if (new FileInfo (GetPersistentDataPath () + "/" + PlayerDataFileName).Exists) { 
			LoadPlayerData(); 
			// Saves written before per-level bits existed carry false here, so their bits are
			// rebuilt once from the last cleared index and the flag is then stored as true.
			if (playerData.bools [bool_SaveEachLevelClearedStatusPatchApplied] == false) {
				ApplySaveEachLevelClearedStatusPatch (); 
			}
		} else {
			playerData = new PlayerData ();
			// A new save has no older data to convert, so the conversion is marked as already
			// done.
			playerData.bools[bool_SaveEachLevelClearedStatusPatchApplied] = true;
		}
    } 

	public void SetClearedLevel(int clearedLevelBuildIndex){

		// The stored index only grows: replaying level 3 after clearing level 5 keeps 5, but the
		// line below still sets level 3's bit.
		if (clearedLevelBuildIndex > GetLastClearedLevelBuildIndex ()) {
			playerData.integers [int_LastClearedLevelBuildIndex] = clearedLevelBuildIndex; 
		}

		SaveClearedLevelInfo (clearedLevelBuildIndex); 

		SavePlayerData (); 

		// The rating panel is asked to open after 2 seconds once a cleared level reaches the
		// manager's minimum level.
		if (RateManager.Instance != null && clearedLevelBuildIndex >= RateManager.Instance.minLevelForPrompt) {
			RateManager.Instance.OpenPanel (2f);
		}
	}

	public int GetLastClearedLevelBuildIndex(){
		return playerData.integers [int_LastClearedLevelBuildIndex]; 
	}

	public bool IsLevelCleared(int levelBuildIndex){
		int systemIndex = levelBuildIndex - 1; //from 1-indexed build index to 0-indexed system
		int byteIndex = systemIndex / 8; //each level is represented with 1 bit, each byte has 8 bits (0-7)
		int bitIndex = systemIndex % 8; 
		// Build index 10 gives system index 9, byte 1, bit 1, mask 0x02; indexes 1 to 400 fit the
		// 50-byte array.
		byte bitByte = (byte)(1 << bitIndex); 
		return ((playerData.bytes[byteIndex] & bitByte) == bitByte); 
	}

	private void ApplySaveEachLevelClearedStatusPatch(){ 
		//Do this only once 
		for (int i = 1; i <= playerData.integers [int_LastClearedLevelBuildIndex]; i++) {
			SaveClearedLevelInfo (i); 
		}

		playerData.bools [bool_SaveEachLevelClearedStatusPatchApplied] = true; 

		SavePlayerData (); 
	}

	private void SaveClearedLevelInfo(int clearedLevelBuildIndex){
		int systemIndex = clearedLevelBuildIndex - 1; //from 1-indexed build index to 0-indexed system
		int byteIndex = systemIndex / 8; //each level is represented with 1 bit, each byte has 8 bits (0-7)
		int bitIndex = systemIndex % 8; 
		byte bitByte = (byte)(1 << bitIndex); 
		playerData.bytes[byteIndex] = (byte)(playerData.bytes[byteIndex] | bitByte); 
	}

	private void SavePlayerData(){ 
		string playersDataJSON = JsonUtility.ToJson (playerData); 
		EncryptStringToFile (playersDataJSON);
	} 

	private void LoadPlayerData(){
		string playerDataJSON = DecryptStringFromFile (); 
		// An empty string means decryption failed, and progress restarts from a blank PlayerData.
		if (playerDataJSON != string.Empty) {
			playerData = JsonUtility.FromJson<PlayerData> (playerDataJSON);
		} else {
			playerData = new PlayerData(); 
		}
	} 

	private void EncryptStringToFile(string plainText){
		if (plainText == null || plainText.Length <= 0)
			throw new ArgumentNullException("plainText");

		using (Rijndael rijn = Rijndael.Create())
		{
			Rfc2898DeriveBytes rij = new Rfc2898DeriveBytes(password, SALT); 
			// Successive GetBytes calls continue one derived stream, so the 32-byte key and the
			// 16-byte IV differ, and decryption must request them in the same order to get the
			// same pair.
			rijn.Key = rij.GetBytes(32);
			rijn.IV = rij.GetBytes(16);  

			ICryptoTransform rijnEncr = rijn.CreateEncryptor(rijn.Key, rijn.IV);  

			try{
				using (FileStream fstream = new FileStream(GetPersistentDataPath () + "/" + PlayerDataFileName, FileMode.Create, FileAccess.Write))  
				using (CryptoStream csEncrypt = new CryptoStream(fstream, rijnEncr, CryptoStreamMode.Write))  
				using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))  
				{   
					swEncrypt.Write(plainText); 
				}  
			} catch (IOException) {
				Debug.Log ("Couldn't write the file to " + GetPersistentDataPath ());
				string internalPath = GetWritableInternalPath (); 
				// Without an internal path this save is lost, as the log says, and no empty path is stored.
				if (internalPath == string.Empty) return;
				PlayerPreferences.SetCannotWriteToPersistentDataPath (true);
				PlayerPreferences.SetInternalDataPath (internalPath);
				using (FileStream fstream = new FileStream(internalPath + "/" + PlayerDataFileName, FileMode.Create, FileAccess.Write))  
				using (CryptoStream csEncrypt = new CryptoStream(fstream, rijnEncr, CryptoStreamMode.Write))  
				using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))  
				{   
					swEncrypt.Write(plainText); 
				} 
			}
		}
	}  

	private string DecryptStringFromFile(){
		using (Rijndael rijn = Rijndael.Create())
		{
			Rfc2898DeriveBytes rij = new Rfc2898DeriveBytes(password, SALT);  
			rijn.Key = rij.GetBytes(32);  
			rijn.IV = rij.GetBytes(16);   

			ICryptoTransform rijnDecr = rijn.CreateDecryptor(rijn.Key, rijn.IV);  

			// FileMode.Open throws if the file is missing; the constructor checks that it exists
			// before loading.
			using (FileStream fstream = new FileStream(GetPersistentDataPath () + "/" + PlayerDataFileName, FileMode.Open, FileAccess.Read))  
			using (CryptoStream csDecrypt = new CryptoStream(fstream, rijnDecr, CryptoStreamMode.Read))  
			using (StreamReader srDecrypt = new StreamReader(csDecrypt))  
			{  
				try{
					return srDecrypt.ReadToEnd();
				} catch (CryptographicException e) {
					Debug.Log ("Error when decrypting the file + \n" + e.Message); 
					return string.Empty; 
				}
			}   
		}
	}

	private string GetPersistentDataPath(){
		if (PlayerPreferences.CannotWriteToPersistentDataPath ()) {
			return PlayerPreferences.GetInternalDataPath (); 
		} else {
			return Application.persistentDataPath; 
		}
	}

	//The method persistentDataPath doesn't work on some Android devices
	//since it returns a path that the app can't write to
	//only for these devices, a newly writable internal path will be returned
	private string GetWritableInternalPath(){
		string path = string.Empty; 
		try { 
			// Calls getFilesDir on the current activity through JNI, then getAbsolutePath on the
			// returned File. Any exception, such as on a platform without these Android classes,
			// is logged and leaves the empty string, which EncryptStringToFile treats as no path.
			var ContextWrapper = AndroidJNI.FindClass("android/content/ContextWrapper"); 
			var getFilesDir = AndroidJNIHelper.GetMethodID(ContextWrapper, "getFilesDir", "()Ljava/io/File;"); 
			using (var UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (var activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) 
			{ 
				var filesDir = AndroidJNI.CallObjectMethod(activity.GetRawObject(), getFilesDir, new jvalue[0]); 
				var FileClass = AndroidJNI.FindClass("java/io/File");
				var getAbsolutePath = AndroidJNIHelper.GetMethodID(FileClass, "getAbsolutePath", "()Ljava/lang/String;"); 
				path = AndroidJNI.CallStringMethod(filesDir, getAbsolutePath, new jvalue[0]); 
				if (path != null) {
					Debug.Log("Got internal path: " + path);
				} else {
					// A null path from Java falls back to a fixed app files folder.
					Debug.Log("Using fallback path");
					path = "/data/data/com.meldarel.fantasytactics/files";
				}
			} 
		} catch (Exception e) { 
			Debug.Log(e.ToString()); 
		} 
		return path; 
	}
} 
