/*
 * Drives the photo feature end to end: a photo goes from the game scene into the album, a photo
 * from the album is read back and its area placed where the camera now is, and a picture without a
 * block code is refused. Lower-level tests take a payload through the wrapper chain, then the
 * block-code encoder, a PNG and the decoder, and back. The wrapper chain is the salt wrapper
 * inside a versioned, hashed container. The scene tests share helpers that start a game, tap GUI
 * objects through the GUI camera and check the GUI mode. Results are read from the world, the
 * album folder and the log of device calls.
 */
using System.IO;
using BlockCode;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

public class PhotoTests
{
	/// <summary>A payload of plain bytes, for the wrappers around it.</summary>
	class Bytes : IByteBufferSerializable
	{
		/// <summary>
		/// Must be set before a write. A read replaces it with a new array of exactly the length it
		/// is given.
		/// </summary>
		public byte[] Data;

		/// <summary>
		/// Copies the whole of Data at the offset, so the caller must give a slot of at least
		/// CalculateRequiredBufferSize bytes.
		/// </summary>
		public bool WriteBuffer(byte[] buffer, int offset, int length)
		{
			Data.CopyTo(buffer, offset);
			return true;
		}

		public bool ReadBuffer(byte[] buffer, int offset, int length)
		{
			Data = new byte[length];
			System.Array.Copy(buffer, offset, Data, 0, length);
			return true;
		}

		/// <summary>
		/// Reports Data's length, so Data must be set before a write is sized.
		/// </summary>
		public int CalculateRequiredBufferSize()
		{
			return Data.Length;
		}
	}

	/// <summary>
	/// The payload sits in the salt wrapper, keyed by the salt image from resources, and that sits
	/// inside the block-code container. A read goes through the same chain, so bytes written
	/// through one Wrapped call read back through another built on a fresh Bytes.
	/// </summary>
	static IByteBufferSerializable Wrapped(Bytes payload)
	{
		return new BlockCodeDataContainer(new SaltWrapSerializable(payload, Resources.Load<Texture2D>("Photo/SaltImage")));
	}

	/// <summary>The game scene, with the SDK's controller that the intro leaves behind.</summary>
	static void StartGame()
	{
		GameState.PrepareNewWorld(0);
		GameTests.StartGame();
		new GameObject("MelreDor", typeof(MelreDor.Controller));
	}

	/// <summary>A finger down and up on a GUI object, as the GUI camera shows it.</summary>
	static void TapGui(Component target)
	{
		// The GUI camera, not the main one, maps the object's world position to the screen point
		// that the touch uses.
		Vector2 screen = GUICamera.Instance.Camera.WorldToScreenPoint(target.transform.position);
		Input.TouchDown(0, screen);
		// Two frames after the down and two after the up put the press and the release in
		// different frames.
		Player.Run(2);
		Input.TouchUp(0, screen);
		Player.Run(2);
	}

	/// <summary>Enters photo capture with the photo button and takes the photo with it.</summary>
	static void TakePhoto()
	{
		TapGui(Jellies.GuiManager.PhotoButton);
		TapGui(Jellies.GuiManager.PhotoButton);
	}

	/// <summary>Whether the GUI is in the mode: a switch to the current mode is refused.</summary>
	static bool InMode<T>() where T : JellyGUI.IModeController
	{
		// A refused switch means the GUI is already in mode T. An accepted one means it was in
		// another mode, and the caller's assert fails.
		return !Jellies.GuiManager.RequestGUIModeSwitch<T>();
	}

	[Fact]
	public void ThePhotoButtonFramesTheWorldWhereTapsEditNothingAndSavesThePhotoToTheAlbum()
	{
		using (Game game = new Game())
		{
			StartGame();
			// The zoom toggle is pressed first. The photo event below records the zoom level this
			// leaves.
			TapGui(Jellies.GuiManager.ZoomToggleButton);
			TapGui(Jellies.GuiManager.PhotoButton);
			// In photo capture a world tap must not draw: the cell checked below stays empty.
			Game.Tap(new Vector3(4.5f, 3.5f, 0f));
			TapGui(Jellies.GuiManager.PhotoButton);
			Assert.Null(Jellies.JellyManager.JellyAtPosition(new Vector2(4.5f, 3.5f)));
			// Exactly one file is written to the album folder under the persistent data path.
			// Assert.Single fails on none or on several.
			byte[] png = File.ReadAllBytes(Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Album"))));
			// The photo is 534 pixels wide and 168 pixels taller than it is wide. The 168 matches
			// the block-code image height asserted in TheCodeImageHoldsUpTo1142Bytes.
			Assert.Equal(new Vector2i(534, 534 + 168), ImageHeader.GetDimensions(png));
			Assert.Contains("Android: com.draletra.plugin.Mixpanel.trackEventWithProperties([In App]-Photo Taken, {\"Zoom Level\":\"2\"})", game.Log);
			// Taking the photo returns the GUI to normal mode.
			Assert.True(InMode<JellyGUI.NormalMode>());
		}
	}

	[Fact]
	public void APhotoFromTheAlbumIsSearchedAndItsAreaPlacedWhereTheCameraIs()
	{
		using (Game game = new Game())
		{
			StartGame();
			// Red jellies at cells (0, 2) and (1, 3) and a rock at (2, 0) make up the area that
			// the photo records.
			Jellies.JellyManager.DrawJellyAtPosition(new Jelly(new CompoundType(JellyType.Red)), new Vector2(0f, 2f));
			Jellies.JellyManager.DrawJellyAtPosition(new Jelly(new CompoundType(JellyType.Red)), new Vector2(1f, 3f));
			Jellies.CurrentWorld.CurrentRealm.AddNewObjectAt(new Vector2(2f, 0f), Jellies.JObjects.BlueprintForType(JObjectType.Rock));
			TakePhoto();

			// Panning 20 units right moves every placed item by 20 in x: (0, 2) comes back at (20,
			// 2), (1, 3) at (21, 3) and the rock at (22, 0).
			GameCamera.Instance.PanByAmount(new Vector2(20f, 0f));
			TapGui(Jellies.GuiManager.PhotoButton);
			// After the album button, placement starts. The wait ends once the placement mesh has
			// grown past 0.2 in scale and the camera sits at (20.5, 0.5).
			TapGui(Jellies.GuiManager.AlbumButton);
			MeshRenderer placement = Object.FindObjectOfType<PhotoPlacementController>().PlacementMesh;
			Assert.True(Player.RunUntil(() => placement.transform.localScale.x > 0.2f && GameCamera.Instance.GetCurrentPosition() == new Vector2(20.5f, 0.5f), 200));
			// A character falls through where a jelly of the photo would go: the cell is left to it.
			Jellies.CharacterManager.CharacterControllers[1].SetPosition(new Vector2(21.5f, 2f));
			// Tapping the placement mesh puts the photo's area into the world.
			TapGui(placement);
			Assert.Equal(JellyType.Red, Jellies.JellyManager.JellyAtPosition(new Vector2(20f, 2f)).CompoundType[0]);
			// (21, 3) stays empty because the character now holds that cell.
			Assert.Null(Jellies.JellyManager.JellyAtPosition(new Vector2(21f, 3f)));
			// The rock lands in the section that holds x = 22, at grid cell (22, 0).
			Assert.Contains(Jellies.CurrentWorld.CurrentRealm.SectionManager.SectionAtPosition(new Vector2(22f, 0f)).Objects, o => o.GridPosition == new Vector2i(22, 0) && o.Blueprint.Type == JObjectType.Rock);
			// A photo whose code reads back is tracked as valid.
			Assert.Contains("Android: com.draletra.plugin.Mixpanel.trackEventWithProperties([In App]-Selected Photo, {\"Valid\":\"Yes\"})", game.Log);
			Assert.True(InMode<JellyGUI.NormalMode>());
		}
	}

	[Fact]
	public void BytesGoThroughABlockCodePngAndBackAndAChangedByteFailsTheChecksum()
	{
		// 600 random bytes from a fixed seed, so every run encodes the same data.
		byte[] data = new byte[600];
		new System.Random(3).NextBytes(data);
		IByteBufferSerializable written = Wrapped(new Bytes { Data = data });
		// The buffer is sized by the whole chain, so it holds the container's and the salt's bytes
		// as well as the 600.
		byte[] buffer = new byte[written.CalculateRequiredBufferSize()];
		Assert.True(written.WriteBuffer(buffer, 0, buffer.Length));

		// The buffer is first spread into colour values and then laid into an image. That image
		// must fit the block-code bounds, or the assert fails.
		Color32[] encoded = new Color32[Encoder.CalculatedEncodedDataSize(buffer.Length)];
		Encoder.Encode(buffer, encoded);
		int width, height;
		Assert.True(Encoder.CalculateRequiredImageSize(encoded.Length, out width, out height, Encoder.BlockCodeImageWidth, Encoder.BlockCodeImageHeight));
		Color32[] pixels = new Color32[width * height];
		Encoder.CreateImageData(encoded, pixels, width, height);
		Texture2D image = new Texture2D(width, height);
		image.SetPixels32(pixels);
		// The decoder reads the PNG bytes, not the pixels, so the image encoding is part of the
		// round trip.
		byte[] png = image.EncodeToPNG();

		// The decode buffer has the largest block-data size. DecodeImage returns how many bytes it
		// found, and that count must equal the written length.
		byte[] decoded = new byte[Encoder.GetTotalBlockDataSize()];
		int count = Decoder.DecodeImage(png, decoded);
		Assert.Equal(buffer.Length, count);
		Bytes read = new Bytes();
		// The first read gets a copy. The second read then starts from the decoded bytes with only
		// the one change below, whatever the first read does to its buffer.
		Assert.True(Wrapped(read).ReadBuffer((byte[])decoded.Clone(), 0, count));
		Assert.Equal(data, read.Data);

		// One flipped bit inside the container makes its hash disagree, so the read returns false.
		decoded[100] ^= 1;
		Assert.False(Wrapped(read).ReadBuffer(decoded, 0, count));
	}

	[Fact]
	public void ImageHeaderReadsTheSizeOfAPngAndAJpeg()
	{
		// A blank texture of the block-code image size, 534 by 168, encoded as a PNG.
		Assert.Equal(new Vector2i(534, 168), ImageHeader.GetDimensions(new Texture2D(534, 168).EncodeToPNG()));
		MemoryStream jpeg = new MemoryStream();
		// Three zero bytes per pixel for red, green and blue, written into the stream as a JPEG at
		// quality 90.
		new ImageWriter().WriteJpg(new byte[300 * 20 * 3], 300, 20, ColorComponents.RedGreenBlue, jpeg, 90);
		Assert.Equal(new Vector2i(300, 20), ImageHeader.GetDimensions(jpeg.ToArray()));
	}

	[Fact]
	public void TheAlbumButtonAsksTheDevicesPickerWhoseAnswerWithoutAPhotoKeepsPhotoCapture()
	{
		using (Game game = new Game())
		{
			StartGame();
			TapGui(Jellies.GuiManager.PhotoButton);
			TapGui(Jellies.GuiManager.AlbumButton);
			// The album button hands the request to the device's picker. No answer comes in the
			// test, so the GUI stays in photo capture.
			Assert.Contains("Android: com.draletra.blocks.nativebridge.ImagePicker.LoadImageFromAlbum(com.unity3d.player.UnityPlayer.currentActivity, PhotoPicker, PickedPhoto)", game.Log);
			Assert.Contains("Android: com.draletra.plugin.Mixpanel.trackEvent([In App]-Pressed Camera Roll)", game.Log);
			Assert.True(InMode<JellyGUI.PhotoCaptureMode>());
		}
	}

	[Fact]
	public void TheBackKeyLeavesPhotoCaptureAndPhotoPlacement()
	{
		using (Game game = new Game())
		{
			StartGame();
			TapGui(Jellies.GuiManager.PhotoButton);
			// Escape with no tool chosen goes back to normal mode.
			Input.PressKey(KeyCode.Escape);
			Player.Run(2);
			Assert.True(InMode<JellyGUI.NormalMode>());

			// With the pen still selected, each photo mode gives the GUI back to the tool frame.
			TapGui(Jellies.GuiManager.DrawItem);
			TapGui(Jellies.GuiManager.PhotoButton);
			Input.PressKey(KeyCode.Escape);
			Player.Run(2);
			Assert.True(InMode<JellyGUI.ToolFrameMode>());

			// Placement is opened directly with a blank 64 by 64 picture, and Escape must leave it
			// too.
			Jellies.GuiManager.OpenPhotoPlacementWithPhoto(new Texture2D(64, 64));
			Input.PressKey(KeyCode.Escape);
			Player.Run(3);
			Assert.True(InMode<JellyGUI.ToolFrameMode>());
			// The draw input mode survives both trips, and the placement mesh ends up hidden.
			Assert.Equal(WorldInputMode.Draw, Jellies.InputManager.Mode);
			Assert.False(Object.FindObjectOfType<PhotoPlacementController>().PlacementMesh.enabled);
		}
	}

	[Fact]
	public void APhotoWithoutABlockCodeIsRefusedAfterTheSearch()
	{
		using (Game game = new Game())
		{
			StartGame();
			// The placement mesh shows at once while the picture is searched. It is hidden again
			// once no code is found.
			MeshRenderer shown = Object.FindObjectOfType<PhotoPlacementController>().PlacementMesh;
			Jellies.GuiManager.OpenPhotoPlacementWithPhoto(new Texture2D(64, 64));
			Assert.True(shown.enabled);
			Assert.True(Player.RunUntil(() => !shown.enabled, 300));
			// The refused picture is tracked as not valid, and the GUI is back in normal mode.
			Assert.Contains("Android: com.draletra.plugin.Mixpanel.trackEventWithProperties([In App]-Selected Photo, {\"Valid\":\"No\"})", game.Log);
			Assert.True(InMode<JellyGUI.NormalMode>());
		}
	}

	[Fact]
	public void TheContainerLeadsWithItsVersionAndEndsWithTheHashOfWhatPrecedes()
	{
		using (Game game = new Game())
		{
			BlockCodeDataContainer container = new BlockCodeDataContainer(new Bytes { Data = new byte[] { 7, 8, 9 } });
			byte[] buffer = new byte[container.CalculateRequiredBufferSize()];
			container.WriteBuffer(buffer, 0, buffer.Length);
			// Byte 0 is the container version, 3, followed by the payload bytes 7, 8 and 9.
			Assert.Equal(new byte[] { 3, 7, 8, 9 }, buffer[0..4]);
			// The next four bytes, read as an int, are the hash of bytes 0 to 3.
			Assert.Equal(HashCode.ByteArrayToHash(buffer, 0, 4), IntegerUtils.BytesToInt(buffer, 4));

			// With the version byte set to 2 the read fails, and the unsupported version is
			// logged.
			buffer[0] = 2;
			Assert.False(container.ReadBuffer(buffer, 0, buffer.Length));
			Assert.Contains("Unsupported version block code container version: 2", game.Log);
		}
	}

	[Fact]
	public void TheSaltTakesABitFromEachBrightChannelSkippingTwoCorners()
	{
		Texture2D image = new Texture2D(4, 4);
		Color32[] white = new Color32[16];
		System.Array.Fill(white, new Color32(255, 255, 255, 255));
		image.SetPixels32(white);
		// All 16 pixels are white and the six payload bytes are zero, so the output shows the key
		// itself.
		SaltWrapSerializable salted = new SaltWrapSerializable(new Bytes { Data = new byte[6] }, image);
		byte[] buffer = new byte[salted.CalculateRequiredBufferSize()];
		// Leaving out two corners leaves 14 pixels and 42 one bits. That is five 0xFF key bytes
		// and 0x03 from the last two bits. Starting at key byte 1 and wrapping gives FF FF FF FF
		// 03 FF, after a leading 1.
		salted.WriteBuffer(buffer, 0, buffer.Length);
		// 14 pixels give 42 bits; the key starts at its second byte.
		Assert.Equal(new byte[] { 1, 0xFF, 0xFF, 0xFF, 0xFF, 0x03, 0xFF }, buffer);
	}

	[Fact]
	public void TheCodeImageHoldsUpTo1142Bytes()
	{
		int width, height;
		// 1142 bytes fit within the 534 by 168 bounds. 1143 bytes do not.
		Assert.True(Encoder.CalculateRequiredImageSize(Encoder.CalculatedEncodedDataSize(1142), out width, out height, Encoder.BlockCodeImageWidth, Encoder.BlockCodeImageHeight));
		Assert.False(Encoder.CalculateRequiredImageSize(Encoder.CalculatedEncodedDataSize(1143), out width, out height, Encoder.BlockCodeImageWidth, Encoder.BlockCodeImageHeight));
		// After the refused size, width and height still hold 534 and 168.
		Assert.Equal((534, 168), (width, height));
		// Without bounds, 100 bytes need only 30 rows at the same width.
		Assert.True(Encoder.CalculateRequiredImageSize(Encoder.CalculatedEncodedDataSize(100), out width, out height));
		Assert.Equal((534, 6 * (3 + 2)), (width, height));
	}
}
