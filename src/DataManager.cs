using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The saved data, in the persistent data folder: each world in a folder named by its id, with
/// its record, its screenshot and its sections; the inventory; and the application data.
/// </summary>
public static class DataManager
{
	const string WorldFile = "world.bytes";
	const string ScreenshotFile = "screenshot.png";

	static string WorldsPath
	{
		get { return Path.Combine(Application.persistentDataPath, "Worlds"); }
	}

	static string ApplicationDataPath
	{
		get { return Path.Combine(Application.persistentDataPath, "application.json"); }
	}

	public static string WorldPath(long worldId)
	{
		return Path.Combine(WorldsPath, worldId.ToString());
	}

	/// <summary>
	/// The saved worlds with their screenshots, the one saved last first.
	/// </summary>
	public static List<WorldMetadata> ListWorlds()
	{
		List<WorldMetadata> worlds = new List<WorldMetadata>();
		if (!Directory.Exists(WorldsPath))
		{
			return worlds;
		}
		List<FileInfo> files = new List<FileInfo>();
		foreach (string folder in Directory.GetDirectories(WorldsPath))
		{
			FileInfo file = new FileInfo(Path.Combine(folder, WorldFile));
			long id;
			if (file.Exists && long.TryParse(Path.GetFileName(folder), out id))
			{
				files.Add(file);
			}
		}
		files.Sort((a, b) => b.LastWriteTimeUtc != a.LastWriteTimeUtc ? b.LastWriteTimeUtc.CompareTo(a.LastWriteTimeUtc) : string.CompareOrdinal(b.DirectoryName, a.DirectoryName));
		foreach (FileInfo file in files)
		{
			WorldMetadata world = new WorldMetadata(long.Parse(file.Directory.Name));
			string screenshot = Path.Combine(file.DirectoryName, ScreenshotFile);
			if (File.Exists(screenshot))
			{
				world.Screenshot = new Texture2D(2, 2);
				world.Screenshot.LoadImage(File.ReadAllBytes(screenshot));
			}
			worlds.Add(world);
		}
		return worlds;
	}

	public static void RemoveWorld(long worldId)
	{
		if (Directory.Exists(WorldPath(worldId)))
		{
			Directory.Delete(WorldPath(worldId), true);
		}
	}

	/// <summary>
	/// Copies the files of the premade world from Resources/PremadeWorlds/ into a new world and
	/// gives it its own id; 0 when there is no such premade world. Every version of the world
	/// record starts with its version and then the creation timestamp, which is the world's id.
	/// </summary>
	public static long NewWorldFromPremade(string premadeName)
	{
		TextAsset[] files = Resources.LoadAll<TextAsset>("PremadeWorlds/" + premadeName);
		if (files.Length == 0)
		{
			return 0;
		}
		long worldId = Timestamp.Now();
		string folder = WorldPath(worldId);
		foreach (TextAsset file in files)
		{
			string path = Path.Combine(folder, file.name + ".bytes");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, file.bytes);
		}
		using (BinaryWriter writer = new BinaryWriter(File.OpenWrite(Path.Combine(folder, WorldFile))))
		{
			writer.Seek(sizeof(int), SeekOrigin.Begin);
			writer.Write(worldId);
		}
		return worldId;
	}

	/// <summary>
	/// Reads the saved world (WorldIO), or null when it cannot be read.
	/// </summary>
	public static World LoadWorld(long worldId)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Writes the world record (WorldIO) into the world's folder.
	/// </summary>
	public static void SaveWorld(World world)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Writes a screenshot of the game camera into the world's folder.
	/// </summary>
	public static void SaveWorldScreenshot(World world)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Reads the saved inventory (InventoryManagerIO), or null when there is none.
	/// </summary>
	public static InventoryManager LoadInventory()
	{
		throw new System.NotImplementedException();
	}

	public static void SaveInventory(InventoryManager inventoryManager)
	{
		throw new System.NotImplementedException();
	}

	public static ApplicationData LoadApplicationData()
	{
		return File.Exists(ApplicationDataPath) ? JsonUtility.FromJson<ApplicationData>(File.ReadAllText(ApplicationDataPath)) : new ApplicationData();
	}

	public static void SaveApplicationData(ApplicationData data)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(ApplicationDataPath, JsonUtility.ToJson(data));
	}
}
