/*
 * Checks that cleared levels kept by PlayerDataSaveLoad survive a restart. Each test writes or
 * corrupts the save file, then ForgetProgress nulls the singleton, so the next Instance access
 * loads the way a new start of the game would.
 */
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

public class ProgressTests
{
	static string SaveFile => Path.Combine(Application.persistentDataPath, "PlayerData");

	[Fact]
	public void ClearedLevelIsSavedEncryptedAndReadBackOnTheNextStart()
	{
		TestGame.Fresh();
		PlayerDataSaveLoad.Instance.SetClearedLevel(2);

		string raw = Encoding.UTF8.GetString(File.ReadAllBytes(SaveFile));
		// The serialized field name must not appear in the bytes, so the file is not stored as
		// readable text.
		Assert.DoesNotContain("integers", raw);
		TestGame.ForgetProgress();
		Assert.Equal(2, PlayerDataSaveLoad.Instance.GetLastClearedLevelBuildIndex());
		Assert.True(PlayerDataSaveLoad.Instance.IsLevelCleared(2));
		Assert.False(PlayerDataSaveLoad.Instance.IsLevelCleared(1));
	}

	[Fact]
	public void OldSaveWithoutLevelBitsIsUpgradedOnce()
	{
		TestGame.Fresh();
		// Reflection reaches the private data and makes it look like an older save: last cleared
		// level 3 in integers[0], and bools[0] false.
		object data = typeof(PlayerDataSaveLoad).GetField("playerData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PlayerDataSaveLoad.Instance);
		((int[])data.GetType().GetField("integers").GetValue(data))[0] = 3;
		((bool[])data.GetType().GetField("bools").GetValue(data))[0] = false;
		typeof(PlayerDataSaveLoad).GetMethod("SavePlayerData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(PlayerDataSaveLoad.Instance, null);

		TestGame.ForgetProgress();
		Assert.True(PlayerDataSaveLoad.Instance.IsLevelCleared(1) && PlayerDataSaveLoad.Instance.IsLevelCleared(3));
		Assert.False(PlayerDataSaveLoad.Instance.IsLevelCleared(4));
		// The file written by the first load is kept, and after a second load it must be byte for
		// byte the same, so the upgrade is not applied again.
		byte[] upgraded = File.ReadAllBytes(SaveFile);
		TestGame.ForgetProgress();
		Assert.True(PlayerDataSaveLoad.Instance.IsLevelCleared(2));
		Assert.Equal(upgraded, File.ReadAllBytes(SaveFile));
	}

	[Fact]
	public void UnreadableFileGivesFreshProgress()
	{
		TestGame.Fresh();
		File.WriteAllBytes(SaveFile, Encoding.UTF8.GetBytes("not an encrypted save, 32 bytes!"));

		Assert.Equal(0, PlayerDataSaveLoad.Instance.GetLastClearedLevelBuildIndex());
		Assert.False(PlayerDataSaveLoad.Instance.IsLevelCleared(1));
	}
}
