/*
 * Reports app events to an analytics facade, with one static method per event. Each method builds
 * a fixed event name and, where the event carries details, a dictionary of string values. It then
 * passes both to Facade.TrackEvent with the same trailing true flag.
 */
using MelreDor;
using System.Collections.Generic;

public static class Analytics {

	public static void SendPhotoTakenEvent(float zoomLevel) {
		string eventName = "Photo Taken";
		
		var properties = new Dictionary<string, object>();
		// The zoom level is sent as its string form, not as a float value.
		properties.Add("Zoom Level", zoomLevel.ToString());
		
		Facade.TrackEvent(eventName, properties, true);
	}

	public static void SendCreatedWorldEvent() {
		string eventName = "Created World";

		Facade.TrackEvent(eventName, true);
	}

	public static void SendDeletedWorldEvent() {
		string eventName = "Deleted World";
		
		Facade.TrackEvent(eventName, true);
	}

	public static void SendSelectedPhotoEvent(bool valid) {
		string eventName = "Selected Photo";

		var properties = new Dictionary<string, object>();
		// Booleans are sent as the strings "Yes" or "No" rather than as bool values;
		// SendDownloadedMyBlocksContentEvent does the same.
		properties.Add("Valid", valid ? "Yes" : "No");
		
		Facade.TrackEvent(eventName, properties, true);
	}

	public static void SendDownloadedMyBlocksContentEvent(string type, bool successfully) {
		string eventName = "Downloaded MyBlocks Content";
		
		var properties = new Dictionary<string, object>();
		properties.Add("Successfully", successfully ? "Yes" : "No");
		properties.Add("Type", type);
		
		Facade.TrackEvent(eventName, properties, true);
	}

	public static void SendPressedCameraRollEvent() {
		string eventName = "Pressed Camera Roll";
		
		Facade.TrackEvent(eventName, true);
	}
}
