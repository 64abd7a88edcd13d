using System;
using UnityEngine;
using System.Linq.Expressions;

using com.norvira.gop_tt.communications;


public class GUIManager : MonoBehaviour {
	/// <summary>
	/// Delegate for GUI functions, functions of this type should contain GUILayout components
	/// </summary>
	public delegate void GUIDelegate();

	/// <summary>
	/// The GUISkin which should be used for rendering the GUI.
	/// </summary>
	[SerializeField]
	private GUISkin _skin;


	/// <summary>
	/// Processed when OnGUI is called.
	/// </summary>
	public event GUIDelegate DoOnGUI;

	/// <summary>
	/// Raises the DoOnGUI event with the configured skin.
	/// </summary>
	private void OnGUI()
	{

		// Keep the current skin so it can be put back once this manager's windows are drawn.
		GUISkin oldSkin = GUI.skin;

		GUI.skin = _skin;
		if (DoOnGUI != null) 
			DoOnGUI();
		// Restoring here means OnGUI code that runs later in the frame does not inherit this skin.
		GUI.skin = oldSkin;
	}
}
