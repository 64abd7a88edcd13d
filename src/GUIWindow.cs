using UnityEngine;
using System.Linq.Expressions;

using com.norvira.gop_tt.communications;

[RequireComponent (typeof(GUIManager))]
/// <summary>
/// Abstract GUI Panal class
/// </summary>
public abstract class GUIWindow : MonoBehaviour
{	
	/// <summary>
	/// The window with attached GUI objects.
	/// </summary>
	private GUIManager _guiManager;


	/// <summary>
	/// The string used for windowname.
	/// </summary>
	[SerializeField]
	private string _windowName = "a GUI Window";

	/// <summary>
	/// The rectangle which contains the panel.
	/// </summary>
	private Rect _mainRect = new Rect( 10, 10, 0, 0);

	
	/// <summary>
	/// Do window content. Draw your GUI in here!
	/// </summary>
	protected abstract void DoWindowContent();

	/// <summary>
	/// Registers this window at the GUIManager.
	/// </summary>
	protected virtual void Awake()
	{
		// RequireComponent makes sure a GUIManager sits on this GameObject, so this lookup finds
		// one.
		_guiManager = GetComponent<GUIManager>();
		_guiManager.DoOnGUI += DoOnGUI; // add this to GUI Manager!!
	}
	
	/// <summary>
	/// OnGUI hook for this window. Calls "DoWindowGUI()" 
	/// </summary>
	private void DoOnGUI()
	{
		// A disabled window stays subscribed but draws nothing. The instance id keeps window ids
		// apart when several windows share one manager.
		if (enabled)
			_mainRect = ClampRectToScreen(GUILayout.Window(GetInstanceID(), _mainRect, DoWindowGUI, _windowName, GUILayout.Height(20)));
	}
	
	/// <summary>
	/// Clamps the rectangle to screen space
	/// </summary>
	/// <returns>The Rectangle for the main window.</returns>
	/// <param name="windowRect">Window rect.</param>
	private Rect ClampRectToScreen(Rect windowRect)
	{
		// Keeps the window fully on screen. For example, with an 800 px screen and a 200 px wide
		// window, x stays within 0 to 600.
		windowRect.x = Mathf.Clamp(windowRect.x, 0, Screen.width - windowRect.width);
		windowRect.y = Mathf.Clamp(windowRect.y, 0, Screen.height - windowRect.height);
		return windowRect;
	}	
	
	/// <summary>
	/// Draws the window GUI.
	/// </summary>
	/// <param name="windowID">Window I.</param>
	private void DoWindowGUI( int windowID )
	{
		GUILayout.BeginVertical("box");
		DoWindowContent();
		GUILayout.EndVertical();
		// Called last with no rect, so the whole window drags while the controls drawn above still
		// get their clicks first.
		GUI.DragWindow();
	}


}
