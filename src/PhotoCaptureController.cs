using System.Collections;
using System.Collections.Generic;
using BlockCode;
using PhotoPlacement;
using UnityEngine;

/// <summary>
/// Runs photo capture (handed to JellyGUI.PhotoCaptureMode by GUIManager): frames the area of the
/// world around the camera, 7 cells wide when zoomed in and 14 otherwise, and takes the photo: a
/// picture of the framed screen above a block code that carries the area. The photo is saved to
/// the album when the "save_to_photo" setting is on. It also picks a photo from the album and
/// hands it to photo placement.
/// </summary>
public class PhotoCaptureController : MasterBehaviour, NativeImagePicker.ImagePickingHandler
{
	/// <summary>
	/// True while photo capture mode frames the world; the photo button then takes the photo.
	/// </summary>
	public bool IsFraming { get; private set; }

	byte[] pickedImage;

	public void StartFraming()
	{
		IsFraming = true;
	}

	public void StopFraming()
	{
		IsFraming = false;
	}

	public void TakePhoto()
	{
		StartCoroutine(Capture());
	}

	/// <summary>
	/// Reads the screen once the frame is drawn, then leaves photo capture.
	/// </summary>
	IEnumerator Capture()
	{
		yield return new WaitForEndOfFrame();

		CompactEncodedAreaData area = new CompactEncodedAreaData { AreaWidth = GameCamera.Instance.GetCurrentZoomLevelType() == ZoomLevelType.Close ? 7 : 14 };
		// The area is framed around the camera as placement snaps it, so that a placed area lands
		// where the camera then is.
		Vector2 corner = WaitingForPlacement.GetGridClampedCameraPosition(new StateContext { CompactAreaData = area }) - Vector2.one * (area.AreaWidth / 2f);
		Vector2i origin = new Vector2i((int)corner.x, (int)corner.y);

		Color32[] code = CreateBlockCode(CaptureArea(area, origin));
		int size = Encoder.BlockCodeImageWidth;
		Texture2D picture = TextureBlitter.PointResize(new Texture2D(size, size), ReadScreen(origin, area.AreaWidth));

		// The code fills the bottom rows, the picture the rows above it.
		Texture2D photo = new Texture2D(size, size + Encoder.BlockCodeImageHeight);
		Color32[] pixels = new Color32[photo.width * photo.height];
		code.CopyTo(pixels, 0);
		picture.GetPixels32().CopyTo(pixels, code.Length);
		photo.SetPixels32(pixels);
		photo.Apply();
		byte[] png = photo.EncodeToPNG();

		if (PlayerPrefs.GetInt("save_to_photo", 1) != 0)
		{
			NativeUtils.SavePngToAlbum(png);
		}
		Analytics.SendPhotoTakenEvent(GameCamera.Instance.TargetZoomLevel);
		Jellies.GuiManager.EndPhotoMode();
	}

	/// <summary>
	/// The jellies of the area's cells and the objects whose grid position lies in it.
	/// </summary>
	static CompactEncodedAreaData CaptureArea(CompactEncodedAreaData area, Vector2i origin)
	{
		Realm realm = Jellies.CurrentWorld.CurrentRealm;
		int areaWidth = area.AreaWidth;
		area.Cells = new CompoundType[areaWidth * areaWidth];
		HashSet<Section> sections = new HashSet<Section>();
		for (int y = 0; y < areaWidth; y++)
		{
			for (int x = 0; x < areaWidth; x++)
			{
				Vector2 position = new Vector2(origin.X + x, origin.Y + y);
				Jelly jelly = realm.JellyManager.JellyAtPosition(position);
				if (jelly != null)
				{
					area.Cells[y * areaWidth + x] = jelly.CompoundType;
				}
				sections.Add(realm.SectionManager.SectionAtPosition(position));
			}
		}
		foreach (Section section in sections)
		{
			foreach (JObject jObject in section.Objects)
			{
				Vector2i position = jObject.GridPosition + -origin;
				if (position.X >= 0 && position.X < areaWidth && position.Y >= 0 && position.Y < areaWidth)
				{
					JObject copy = new JObject();
					copy.SetGridPosition(position);
					copy.Blueprint = jObject.Blueprint;
					copy.State = jObject.State;
					copy.MovingObjectState = jObject.MovingObjectState;
					area.Objects.Add(copy);
				}
			}
		}
		return area;
	}

	/// <summary>
	/// The area, salted with the GUI's salt image and checksummed, as the pixels of a block-code
	/// image of the encoder's size, bottom row first.
	/// </summary>
	static Color32[] CreateBlockCode(CompactEncodedAreaData area)
	{
		IByteBufferSerializable data = new BlockCodeDataContainer(new SaltWrapSerializable(area, Jellies.GuiManager.SaltImage));
		byte[] buffer = new byte[data.CalculateRequiredBufferSize()];
		data.WriteBuffer(buffer, 0, buffer.Length);
		Color32[] encoded = new Color32[Encoder.CalculatedEncodedDataSize(buffer.Length)];
		Encoder.Encode(buffer, encoded);
		int width, height;
		Encoder.CalculateRequiredImageSize(encoded.Length, out width, out height, Encoder.BlockCodeImageWidth, Encoder.BlockCodeImageHeight);
		Color32[] image = new Color32[width * height];
		Encoder.CreateImageData(encoded, image, width, height);
		return image;
	}

	/// <summary>
	/// The pixels of the screen that show the area.
	/// </summary>
	static Texture2D ReadScreen(Vector2i origin, int areaWidth)
	{
		Camera camera = GameCamera.Instance.UnityCamera;
		Vector2 min = camera.WorldToScreenPoint(origin.ToVector2());
		Vector2 max = camera.WorldToScreenPoint(origin.ToVector2() + Vector2.one * areaWidth);
		Rect rect = new Rect(min, max - min);
		Texture2D screen = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
		screen.ReadPixels(rect, 0, 0);
		return screen;
	}

	/// <summary>
	/// Opens the album; a picked photo comes back through the handler calls below.
	/// </summary>
	public void OpenAlbum()
	{
		Analytics.SendPressedCameraRollEvent();
		NativeImagePicker.SelectImage(this);
	}

	public void GetBufferForImage(ref byte[] buffer, int requiredBufferSize)
	{
		pickedImage = new byte[requiredBufferSize];
		buffer = pickedImage;
	}

	/// <summary>
	/// The picked image's RGBA pixels, top row first, become the photo to place.
	/// </summary>
	public void OnImageLoaded(int width, int height)
	{
		Color32[] pixels = new Color32[width * height];
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				int i = ((height - 1 - y) * width + x) * 4;
				pixels[y * width + x] = new Color32(pickedImage[i], pickedImage[i + 1], pickedImage[i + 2], pickedImage[i + 3]);
			}
		}
		Texture2D photo = new Texture2D(width, height);
		photo.SetPixels32(pixels);
		photo.Apply();
		pickedImage = null;
		Jellies.GuiManager.OpenPhotoPlacementWithPhoto(photo);
	}

	/// <summary>
	/// Nothing was picked: photo capture stays open.
	/// </summary>
	public void OnImageLoadCancelled()
	{
		pickedImage = null;
	}
}
