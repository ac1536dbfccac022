using GameScreens;
using Input3;
using Nodes;

namespace App.DragInteraction
{
	/// <summary>
	/// The older version's names for the game controller (its DollHouseViewController), pointed at this class's
	/// own members: the older classes (AndroidActivity, BriroViaAppDelegate, StageLayer) call them.
	/// </summary>
	internal partial class GameLayer
	{
		/// <summary>The title screen.</summary>
		public MainScreen StartViewController { get => GetLayout(); set => SetLayout(value); }

		/// <summary>After loading, go straight into the house (a link named a room).</summary>
		public bool NoTitleScreen { get => IsEditable; set => IsEditable = value; }

		public void LoadView() => BuildScene();

		public UiView View() => GetRootView();

		public void Reload(bool hasStarted) => BeginLoad(hasStarted);

		public void PrepareForReload() => HandleBack();

		public void BeginInterruption() => BeginSelection();

		public void EndInterruption() => EndSelection();

		public void TurnOffForceReset() => ResetPreferences();

		public bool IsRoomMoving() => HasActiveController();

		public void TouchesBegan(TouchEvent touchEvent) => ObjectTouchesBegan(touchEvent);

		public void DHTouchesMoved(TouchEvent touchEvent) => ObjectTouchesMoved(touchEvent);

		public void DHTouchesEnded(TouchEvent touchEvent) => ObjectTouchesEnded(touchEvent);
	}
}
