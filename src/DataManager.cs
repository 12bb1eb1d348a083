using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The saved data, in the persistent data folder: each world in a folder named by its id, with
/// its record, its screenshot and its sections, each a file of its own; the inventory; and the
/// application data.
/// </summary>
public static class DataManager
{
	const string WorldFile = "world.bytes";
	const string ScreenshotFile = "screenshot.png";

	static string WorldsPath
	{
		get { return Path.Combine(Application.persistentDataPath, "Worlds"); }
	}

	static string InventoryPath
	{
		get { return Path.Combine(Application.persistentDataPath, "inventory.bytes"); }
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
	/// The file of a section of a realm, beside the world's record: "r1_s_3_-2.bytes" for section
	/// s_3_-2 of realm 1.
	/// </summary>
	public static string SectionPath(long worldId, int realmId, string sectionFileName)
	{
		return Path.Combine(WorldPath(worldId), "r" + realmId + "_" + sectionFileName + ".bytes");
	}

	/// <summary>
	/// Reads the saved world (WorldIO), or null when it cannot be read: no record, a cut-off
	/// record, or a version that WorldIO does not know, which leaves the world without realms.
	/// </summary>
	public static World LoadWorld(long worldId)
	{
		string file = Path.Combine(WorldPath(worldId), WorldFile);
		if (!File.Exists(file))
		{
			return null;
		}
		World world = new World();
		try
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
			{
				world.Read(reader);
			}
		}
		catch (EndOfStreamException)
		{
			return null;
		}
		return world.CurrentRealm != null ? world : null;
	}

	/// <summary>
	/// Writes the world record (WorldIO) into the world's folder.
	/// </summary>
	public static void SaveWorld(World world)
	{
		Directory.CreateDirectory(WorldPath(world.Id));
		using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(WorldPath(world.Id), WorldFile))))
		{
			world.Write(writer);
		}
	}

	/// <summary>
	/// Writes a screenshot of the game camera into the world's folder, the screen read as photo
	/// capture reads it and point-sampled to a quarter of its size.
	/// </summary>
	public static void SaveWorldScreenshot(World world)
	{
		Texture2D screen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		Texture2D screenshot = TextureBlitter.PointResize(new Texture2D(Screen.width / 4, Screen.height / 4), screen);
		File.WriteAllBytes(Path.Combine(WorldPath(world.Id), ScreenshotFile), screenshot.EncodeToPNG());
	}

	/// <summary>
	/// Reads the saved inventory (InventoryManagerIO), or null when there is none.
	/// </summary>
	public static InventoryManager LoadInventory()
	{
		if (!File.Exists(InventoryPath))
		{
			return null;
		}
		InventoryManager inventoryManager = new InventoryManager();
		using (BinaryReader reader = new BinaryReader(File.OpenRead(InventoryPath)))
		{
			inventoryManager.Read(reader);
		}
		return inventoryManager;
	}

	public static void SaveInventory(InventoryManager inventoryManager)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		using (BinaryWriter writer = new BinaryWriter(File.Create(InventoryPath)))
		{
			inventoryManager.Write(writer);
		}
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
