/*
 * Sends GUI events to the current mode of a state machine and shows, hides and shifts the toolbar,
 * character bar and buttons. Setup builds the processor with five modes and starts it in normal
 * mode, and Tick updates it with one shared context. That context carries data between the manager
 * and the modes, such as the last selected character and a photo waiting to be placed. Mode
 * changes go through RequestGUIModeSwitch, and most event methods pass straight to the current
 * mode.
 */
using StateMachine;
using UnityEngine;
using System.Collections.Generic;

using System;
using JellyGUI;

[Serializable]
public class GUIManager: SubComponent
{
	public GUICamera GuiCamera;
	[SerializeField] CharacterControl[] CharacterControls;
	public GuiToolbar Toolbar;
	public CharacterBar CharacterBar;
	public ZoomToggleButton ZoomToggleButton;
	public DrawItem DrawItem;
	public DeleteItem DeleteItem;
	public ToolFrameController ToolFrame;
	public PhotoFrameController PhotoFrame;
	public GameHomeButton HomeButton;
	public GamePhotoButton PhotoButton;
	[SerializeField] PhotoCaptureController PhotoCaptureController;
	public GameAlbumButton AlbumButton;
	public MyBlocksButton MyBlocksButton;
	[SerializeField] PhotoPlacementController PhotoPlacementController;
	public Color PhotoCaptureModeFrameColor;
	public Color PhotoPlacementModeFrameColor;
	public Texture2D SaltImage;
	public AnimationCurve PopupCurve;
	public AnimationCurve BounceCurve;

	public Camera Camera {
		get {return GuiCamera.Camera;}
		}

	/// <summary>
	/// Null until Setup runs, and Tick and RequestGUIModeSwitch use it without a check, so Setup
	/// must come first.
	/// </summary>
	StateMachine.Processor guiModeProcessor;

	/// <summary>
	/// The same instance goes to the processor's constructor, to every Update and to every switch
	/// request, so values written here reach the modes.
	/// </summary>
	private JellyGUI.Context guiStateContext = new JellyGUI.Context();

	/// <summary>
	/// Null before Setup, or when the current state is not an IModeController, because the as cast
	/// gives null.
	/// </summary>
	private IModeController CurrentMode {
		get { return guiModeProcessor == null ? null : guiModeProcessor.GetCurrentState<JellyGUI.IModeController>() as JellyGUI.IModeController; }
	}

	public bool RequestGUIModeSwitch<t_Mode>() where t_Mode : JellyGUI.IModeController
	{
		return guiModeProcessor.RequestStateSwitch<t_Mode>(guiStateContext);
	}

	public override void Setup()
	{
		base.Setup();

		var guiModeNormal = new NormalMode();

		// Normal mode is listed and also passed as the initial state, so the GUI starts there.
		guiModeProcessor = new StateMachine.Processor(new List<StateMachine.IState>()
			{
				guiModeNormal,
				new CharacterMode(CharacterControls),
				new PhotoCaptureMode(PhotoCaptureController),
				new ToolFrameMode(),
				new PhotoPlacementMode(PhotoPlacementController)
			}, guiModeNormal, guiStateContext);

		guiStateContext.LastSelectedCharacter = null;		
	}
	
	public override void Tick()
	{
		guiModeProcessor.Update(guiStateContext);
	}

	/// <summary>
	/// False whenever the current mode is not CharacterMode.
	/// </summary>
	public bool IsCharacterSelected(JCharacterController character) {
		CharacterMode mode = CurrentMode as CharacterMode;
		return mode != null && mode.IsCharacterSelected(character);
	}

	public JCharacterController GetSelectedCharacter() {
		CharacterMode mode = CurrentMode as CharacterMode;
		return mode != null ? mode.GetSelectedCharacter() : null;
	}

	public void OnRealmChanged(int newRealmId) {
		CurrentMode.OnRealmChanged(newRealmId);
	}

	public void OnCameraPanStopped() {
		CurrentMode.OnCameraPanStopped();
	}

	/// <summary>
	/// Does nothing while there is no mode, for example before Setup.
	/// </summary>
	public void OnPostRender () {
		if(CurrentMode != null) CurrentMode.OnPostRender();
	}

	public void OnCharacterSelected(JCharacterController characterController) {
		// The character is stored in the shared context before the mode handles it, so later
		// switch requests still carry it.
		guiStateContext.LastSelectedCharacter = characterController;
		CurrentMode.OnCharacterSelected(characterController);
	}

	public void AddInventoryItem(JellyType type) {
		// Both overloads play the new-item effect and then add the item with the same true flag.
		Toolbar.InventoryToggle.PlayNewItemEffect();
		Toolbar.Inventory.AddInventoryItem(type, true);
	}

	public void AddInventoryItem(JObjectType type) {
		Toolbar.InventoryToggle.PlayNewItemEffect();
		Toolbar.Inventory.AddInventoryItem(type, true);
	}

	public bool IsPositionInGui(Vector2 guiCameraPosition) {
		// Only the toolbar is hit-tested.
		return Toolbar.HitTest(guiCameraPosition);
	}

	public void ShiftCharacterBar(bool left) {
		// The bar and the zoom button shift together, and then the toolbar side under the bar is
		// hidden to match.
		CharacterBar.Shift(left);
		ZoomToggleButton.Shift(left);
		HideToolbarUnderCharacterBar(left);
	}

	public void SetCharacterBarActive(bool active) {
		CharacterBar.SetActive(active);
		// The inventory's state picks the side: with the inventory open, the left side is treated
		// as covered.
		HideToolbarUnderCharacterBar(Toolbar.Inventory.IsActive());
	}

	/// <summary>
	/// While the character bar is on, the side of the toolbar that it covers hides: the right, or
	/// the left while the inventory is open and the bar is shifted there.
	/// </summary>
	void HideToolbarUnderCharacterBar(bool left) {
		// With the bar active and left true, the left side hides and the right side shows; with
		// the bar inactive, both sides show whatever left is.
		bool active = CharacterBar.IsActive();
		HideLeftSideToolbar(active && left, true);
		HideRightSideToolbar(active && !left, true);
	}

	public void ToggleCharacterBar()
	{
		SetCharacterBarActive(!CharacterBar.IsActive());
	}

	public void OnCloseButton() {
		CurrentMode.OnCloseButton();
	}

	public void OnOpenAlbum() {
		// The button sound plays before the mode handles the album request.
		Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.CameraSelectButton, 1, -1);
		CurrentMode.OnOpenAlbumButton();
	}

	/// <summary>
	/// A photo mode that ends while the pen or the eraser is still selected goes back to the tool
	/// frame, where DrawItem and DeleteItem put the GUI.
	/// </summary>
	public void EndPhotoMode() {
		if (Toolbar.SelectedItem == DrawItem || Toolbar.SelectedItem == DeleteItem)
			RequestGUIModeSwitch<ToolFrameMode>();
		else
			RequestGUIModeSwitch<NormalMode>();
	}

	public void OpenPhotoPlacementWithPhoto(Texture2D photo) {
		// The photo goes into the shared context first, because the switch request passes that
		// context to the placement mode.
		guiStateContext.PhotoToPlace = photo;
		Jellies.GuiManager.RequestGUIModeSwitch<PhotoPlacementMode>();
	}


	public void HideHomeButton(bool hide, bool animated = false)
	{
		HomeButton.SetHidden(hide, animated);
	}

	public void HidePhotoButton(bool hide, bool animated = false)
	{
		PhotoButton.SetHidden(hide, animated);
	}

	public void HideCharacterBar(bool hide, bool animated = false)
	{
		CharacterBar.SetHidden(hide, animated);
		// ShiftY gets the same hide flag, but animated is not passed to it.
		ZoomToggleButton.ShiftY(hide);
	}

	public void HideZoomButton(bool hide, bool animated = false) 
	{
		ZoomToggleButton.SetHidden(hide, animated);
	}

	public void HideToolbar(bool hide, bool animated = false)
	{
		Toolbar.SetHidden(hide, animated, true);
	}

	public void HideRightSideToolbar(bool hide, bool animated = false) {
		Toolbar.SetRightSideHidden(hide, animated);
	}

	public void HideLeftSideToolbar(bool hide, bool animated = false) {
		Toolbar.SetLeftSideHidden(hide, animated);
	}
}
