/*
 * Base class for a tab's content panel. Toggle shows or hides the panel, and showing it runs
 * UpdateContent, which by default raises OnContentRefresh with ContentId so that the menu
 * refreshes the tab counter. The loading sprite spins 45 degrees per frame while the loader is on.
 */
using UnityEngine;

public class FriendsMenuContent : MonoBehaviour
{
		public int ContentId;
		public UISprite LoadingSprite;
	
		private bool mLoading;
		private Vector3 mLoaderRotation = Vector3.zero;
	
		public virtual void Awake ()
		{
				NGUITools.SetActive (LoadingSprite.gameObject, false);
		}
	
		void Update ()
		{
				if (mLoading) {
						LoadingSprite.transform.localEulerAngles = mLoaderRotation;
						mLoaderRotation.z -= 45;
				}
		}
	
		public virtual void Toggle (bool _toggle, bool _privateGameMode = false)
		{
				NGUITools.SetActive (gameObject, _toggle);
				if (_toggle) {
						UpdateContent (_privateGameMode);
				}
		}
		
		public virtual void UpdateContent (bool _privateGameMode = false)
		{
				if (BuddyController.Instance.OnContentRefresh != null) {
						BuddyController.Instance.OnContentRefresh (ContentId);
				}
		}
	
		public virtual void ToggleLoader (bool _toggle)
		{
				mLoading = _toggle;
				NGUITools.SetActive (LoadingSprite.gameObject, mLoading);
		}
		
}
