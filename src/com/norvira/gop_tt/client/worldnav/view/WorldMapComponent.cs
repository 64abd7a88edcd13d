/*
 * Builds and runs the scrollable world map: Init instantiates each region prefab side by side,
 * links its markers to the navigation data by uid, and spawns clickable location and area labels
 * whose clicks are re-raised as this component's events. Area labels are wired to each Area's
 * OnOpenAreaLabel and MarkAreaLabel delegates, which CheckTargetArea later calls to refresh which
 * areas are open and which one is highlighted as the suggested target. Showing and hiding slide
 * the whole map vertically with iTween, and the collider stays off until the tween's callback
 * fires. Once Init succeeds, LateUpdate clamps the horizontal position each frame while scrolling
 * is enabled.
 */
using UnityEngine;

using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.client.worldnav.controller;

namespace com.norvira.gop_tt.client.worldnav.view
{
	public class WorldMapComponent : MonoBehaviour
	{
		public enum STATE
		{
			NONE, LOADING, 
			WORLD_MAP,
			AREA_MAP
		}
		
		public delegate void 		RegionLocationSelectionEvent( RegionLocation location );
		public delegate void 		AreaSelectionEvent( Area area );
		public delegate void 		AreaLocationSelectionEvent( AreaLocation location );
		
		public event RegionLocationSelectionEvent 	OnRegionLocationSelected;
		public event AreaSelectionEvent 			OnAreaSelected;
		public event AreaLocationSelectionEvent 	OnAreaLocationSelected;
		
		/// <summary>
		/// These prefabs are static, so they are shared by all instances; Init loads each from
		/// Resources only while it is still null.
		/// </summary>
		public static GameObject mapEndResource;
		public static GameObject regionLocationLabel;
		public static GameObject areaLabel;
		
		/// <summary>
		/// Region prefabs, laid out left to right in array order by Init; an empty array makes Init
		/// log an error and stop before building the map.
		/// </summary>
		public WorldMapRegionComponent[] 				regionComponentResourceObjects = new WorldMapRegionComponent[0];
		
		// container objects
		public UICamera 										uiCamera;
		public UIPanel 											uiPanel;
		
		private UIDragObject									dragComponent;
		/// <summary>
		/// Width in pixels of the laid-out regions: Init adds each region's Background sprite width
		/// to whatever value this starts with, and EnableScroll and RestrictScroll size the drag
		/// area and scroll range from it.
		/// </summary>
		public int 												pixelWidth;
		/// <summary>
		/// Rightmost allowed local x of the map; RestrictScroll also uses it to widen the left
		/// limit.
		/// </summary>
		public float											maxRight;
		
		public STATE 											state { get { return mState; } }
		/// <summary>
		/// Reads the shared data from PlayerNavigationController on every access, so it reflects
		/// whatever that controller holds at the moment.
		/// </summary>
		public NavData 											navData { get { return PlayerNavigationController.data; } }
		
		// visibility
		public static int 										mRegionMapLayer 	= 11;
		
		/// <summary>
		/// Animated visibility: DoShow or DoHide only runs when the value actually changes, so
		/// setting the current value again does not restart a tween.
		/// </summary>
		public bool 											visible 
		{ 
			get { return mWorldMapVisible; }
			set
			{ 
				if( value )
				{
					if( !mWorldMapVisible )
						DoShow();
				}else{
					if( mWorldMapVisible )
						DoHide(); 
				}
			} 
		}
		
		/// <summary>
		/// Sets visibility without animation: stops any running tween, re-enables the collider that
		/// DoShow and DoHide switch off, and jumps straight to y 0 (shown) or 1150 (hidden, the
		/// same offset DoHide slides to).
		/// </summary>
		public bool 											instantVisible
		{ 
			get { return mWorldMapVisible; } 
			set 
			{
				iTween.Stop( gameObject );
				if ( GetComponent<Collider>() != null )
						GetComponent<Collider>().enabled = true;
				
				if( value ) 
				{
					transform.localPosition = new Vector3( transform.localPosition.x, 0f, 0f );
					// Without a tween OnDoShowFinished never runs, so the target area is chosen
					// and marked here directly.
					CheckTargetArea();
					InitiateTargetArea();
					mWorldMapVisible = true;
				}else{
					transform.localPosition = new Vector3( transform.localPosition.x, 1150f, 0f );
					mWorldMapVisible = false;
				}
			} 
		}
		
		/// <summary>
		/// Backing flag for both visibility properties; it flips as soon as a tween starts, not
		/// when the tween finishes.
		/// </summary>
		public bool 											mWorldMapVisible 	= true;
		
		
		// scrolling
		public bool 											scrollEnabled
		{ 
			// Scrolling counts as enabled while the drag component added by EnableScroll exists.
			get { return mDragComponent != null; } 
			set 
			{ 
				if( value ) EnableScroll();
				else DisableScroll();
			} 
		}
		
		public float 											dragSpeed 				= 1f;
		
		private GameObject 										mRookieDesert;
		
		private bool 											mInited;
		
		
		private STATE 											mState;
		
		private UIDragObject 									mDragComponent;
		
		private Area 											targetArea;
		
		
		// init
		private void Start()
		{
			if( !mInited )
				Init();
		}
		
		/// <summary>
		/// Clamping in LateUpdate applies the limits after this frame's drag has moved the
		/// transform; nothing is clamped until Init has finished.
		/// </summary>
		private void LateUpdate()
		{
			if( mInited )
				if( scrollEnabled )
					RestrictScroll();
		}
		
		/// <summary>
		/// Adds an x-only drag handler and a collider to catch drags; the collider spans x 0 to
		/// pixelWidth and is 1080 high, so pixelWidth should be final before scrolling is enabled,
		/// for example after Init.
		/// </summary>
		private void EnableScroll()
		{
			mDragComponent				= gameObject.AddComponent<UIDragObject>();
			mDragComponent.dragMovement	= Vector3.right;
			mDragComponent.target		= transform;
			
			BoxCollider collider	= gameObject.AddComponent<BoxCollider>();
			collider.size 			= new Vector3( pixelWidth, 1080f, 0f );
			collider.center 		= new Vector3( pixelWidth * 0.5f, 0f, 0f );
		}
		
		/// <summary>
		/// Removes both components added by EnableScroll; does nothing if scrolling was never
		/// enabled.
		/// </summary>
		private void DisableScroll()
		{
			if( mDragComponent == null )
				return;
			
			Destroy( mDragComponent );
			Destroy( GetComponent<Collider>() );
		}
		
		/// <summary>
		/// Slides the map up to y 1150 over 1.2 s with the collider off, so it can't be dragged
		/// mid-tween; OnDoHideFinished turns the collider back on.
		/// </summary>
		private void DoHide()
		{
			if ( GetComponent<Collider>() != null )
						GetComponent<Collider>().enabled = false;
			
			iTween.Stop( gameObject );
			// iTween calls the oncomplete method by name on oncompletetarget, so renaming
			// OnDoHideFinished would stop the collider from being re-enabled.
			iTween.MoveTo( gameObject, iTween.Hash( "ease", iTween.EaseType.easeInSine,
			                                       "oncomplete", "OnDoHideFinished",
			                                       "oncompletetarget", gameObject,
			                                       "position", new Vector3( transform.localPosition.x, 1150f, 0f ),
			                                       "time", 1.2f, "islocal", true ) );
			
			mWorldMapVisible = false;
		}
		
		/// <summary>
		/// Slides the map down to y 0 over 0.8 s; the target area is recomputed before the tween
		/// but only highlighted in OnDoShowFinished, once the map has arrived.
		/// </summary>
		private void DoShow()
		{
			if ( GetComponent<Collider>() != null )
						GetComponent<Collider>().enabled = false;
			
			CheckTargetArea();
			
			iTween.Stop( gameObject );
			iTween.MoveTo( gameObject, iTween.Hash( "ease", iTween.EaseType.easeInSine,
			                                       "oncomplete", "OnDoShowFinished",
			                                       "oncompletetarget", gameObject,
			                                       "position", new Vector3( transform.localPosition.x, 0f, 0f ),
			                                       "time", 0.8f, "islocal", true ) );
			mWorldMapVisible = true;
		}
		
		/// <summary>
		/// Clears every area mark, opens labels whose minLevel the player has reached, then keeps
		/// the reachable area (chips above minBuyIn, level reached, at least one location) whose
		/// minBuyIn is closest to the chips. With 5000 chips and minBuyIns of 1000 and 4000, the
		/// differences are 4000 and 1000, so the 4000 area wins; on equal differences the first
		/// area found stays. If no area qualifies, targetArea keeps its previous value.
		/// </summary>
		private void CheckTargetArea()
		{
			long minDif 			= long.MaxValue;
			for(int i = 0; i < navData.regions.Length; i++ )
			{
				Region region 		= navData.regions[i];
				
				for(int j = 0; j < region.areas.Length; j++ )
				{
					Area area 		= region.areas[j];
	                // These delegates are only set for areas that Init made a label for, so each
	                // call is guarded.
	                if ( area.MarkAreaLabel != null )
	                    area.MarkAreaLabel( false, false );
					long dif = (long)Mathf.Abs( area.minBuyIn - UserGameInfo.Instance.chips );
					if ( UserGameInfo.Instance.level >= area.minLevel && area.OnOpenAreaLabel != null )
						area.OnOpenAreaLabel( true );
					
					if ( UserGameInfo.Instance.chips > area.minBuyIn && UserGameInfo.Instance.level >= area.minLevel && area.locations.Length > 0 && dif < minDif )
					{
						minDif 		= dif;
						targetArea 	= area;
					}
				}
			}
		}
		
		/// <summary>
		/// Highlights the target area's label unless a tutorial is active; does nothing until
		/// CheckTargetArea has found a target.
		/// </summary>
		public void InitiateTargetArea()
		{
			if ( targetArea != null && targetArea.MarkAreaLabel != null && !HintsController.Instance.IsTutorialActive() )
	            targetArea.MarkAreaLabel( true, false );
		}
		
		public void OnDoShowFinished()
		{
			if ( GetComponent<Collider>() != null )
						GetComponent<Collider>().enabled = true;
			
			InitiateTargetArea();
		}
		
		public void OnDoHideFinished()
		{
			if ( GetComponent<Collider>() != null )
						GetComponent<Collider>().enabled = true;
		}
		
		/// <summary>
		/// Builds the map; Start calls it unless it already ran. Both error checks return before
		/// mInited is set, so after a failure LateUpdate never clamps.
		/// </summary>
		public void Init()
		{
			if(mapEndResource == null)
				mapEndResource = Resources.Load("GUI Panels/Region Map End") as GameObject;

			if(regionLocationLabel == null)
				regionLocationLabel = Resources.Load("GUI Panels/Region Location Label") as GameObject;
			
			if(areaLabel == null)
				areaLabel = Resources.Load("GUI Panels/Region Area Label") as GameObject;
			
			if( regionComponentResourceObjects.Length == 0 )
			{
				Debug.LogError("No region map resources have been set!");
				return;
			}
			
			if( navData == null )
			{
				Debug.LogError("No nav data has been set!");
				return;
			}
			
			// add panel for scrolling etc
			uiPanel			= gameObject.AddComponent<UIPanel>();

			uiPanel.depth	= 10;
			
			// If no UICamera is found here, RestrictScroll looks it up again.
			uiCamera		= FindObjectOfType<UICamera>();
	
			// Picks the initial target with the same rule as CheckTargetArea, but it tracks the
			// label directly and does not set targetArea.
			WorldMapAreaLabelComponent 	targetLabel = null;
			long minDif 			= long.MaxValue;
			foreach( WorldMapRegionComponent rc in regionComponentResourceObjects )
			{
				WorldMapRegionComponent nrc 	= Instantiate( rc );
				nrc.transform.parent 			= this.transform;
				nrc.transform.localScale		= Vector3.one;
				// Each region sits at the running pixelWidth, which then grows by its Background
				// sprite width: with widths 2048 and 1536 and a start of 0, the regions sit at x 0
				// and 2048 and pixelWidth ends at 3584.
				nrc.transform.localPosition		= Vector3.right * pixelWidth;
				
				nrc.transform.localPosition = new Vector3( nrc.transform.localPosition.x, nrc.transform.localPosition.y, nrc.transform.localPosition.z );
				
				pixelWidth += nrc.transform.FindChild("Background").GetComponent<UISprite>().width;
				
				// now find the data which matches this region + link them together
				foreach( Region region in navData.regions )
				{
					// Assigning nrc.region repeats this uid check inside WorldMapRegionComponent.
					if( region.uid == nrc.uid )
					{
						nrc.region 		= region;

						WorldMapRegionLocationComponent[] markers 		= nrc.GetComponentsInChildren<WorldMapRegionLocationComponent>();
						foreach( WorldMapRegionLocationComponent rlc in markers )
						{
							foreach( RegionLocation location in region.mRegionLocations )
							{
								// In debug builds, every location in the region whose uid differs
								// from the marker's logs a warning during this search.
								if( location.uid == rlc.uid )
								{
									rlc.location = location;
								}else{
									if(Debug.isDebugBuild)
									Debug.LogWarning( location.uid + "!=" + rlc.uid );
								}
							}
							
							if( rlc.location == null )
							{
								if(Debug.isDebugBuild)
								Debug.LogWarning( "Couldn't find data for region location: " + rlc.uid + ", " + rlc.name );
							}else{

								// The label is spawned at the marker's world position and then
								// reparented; assigning Transform.parent keeps world position, so
								// the label stays over its marker.
								GameObject newObj 				= Instantiate( regionLocationLabel, rlc.transform.position, Quaternion.identity ) as GameObject;
								WorldMapRegionLocationLabelComponent locationLabel	= newObj.GetComponent<WorldMapRegionLocationLabelComponent>();
								locationLabel.transform.parent 	= this.transform;
								locationLabel.location 			= rlc.location;
								
								locationLabel.Clicked 			+= HandleWorldMapRegionLocationLabelReleased;
							}
						}
						
						// match region areas to our model
						WorldMapRegionAreaComponent[] areas 		= nrc.GetComponentsInChildren<WorldMapRegionAreaComponent>();
						foreach( WorldMapRegionAreaComponent rac in areas )
						{
							foreach( Area area in region.areas )
							{
								if( area.uid == rac.uid )
								{
									rac.area = area;
								}
							}
							
							if( rac.area == null )
							{
								Debug.LogWarning( "Couldn't find data for area: " + rac.uid + ", " + rac.name );
							}else{
							
								GameObject newObj 		= Instantiate( areaLabel, rac.transform.position, Quaternion.identity ) as GameObject;
								WorldMapAreaLabelComponent areaLabelComponent	= newObj.GetComponent<WorldMapAreaLabelComponent>();
								areaLabelComponent.transform.parent 	= this.transform;
								areaLabelComponent.area 		= rac.area;
								
								areaLabelComponent.Clicked 	+= HandleWorldMapAreaLabelReleased;
								
								// These subscriptions let CheckTargetArea and InitiateTargetArea
								// drive this label later through the Area model.
								rac.area.OnOpenAreaLabel	+= areaLabelComponent.Open;	
								rac.area.MarkAreaLabel		+= areaLabelComponent.MarkArea;
								
								long dif = (long)Mathf.Abs( rac.area.minBuyIn - UserGameInfo.Instance.chips );
								
								if ( UserGameInfo.Instance.level >= rac.area.minLevel )
									areaLabelComponent.Open( true );

								if ( UserGameInfo.Instance.chips > rac.area.minBuyIn && UserGameInfo.Instance.level >= rac.area.minLevel && rac.area.locations.Length > 0 && dif < minDif )
								{
									minDif 		= dif;
									targetLabel	= areaLabelComponent;
								}
							}
						}
					}
				}
				
				// A region prefab with no matching uid is still laid out and widens the map, but
				// it gets no links or labels.
				if( nrc.region == null )
				{
					Debug.LogError("No data was found for region: " + nrc.uid );
				}
			}
			
			if ( targetLabel != null && !HintsController.Instance.IsTutorialActive() )
				targetLabel.MarkArea( true, true );
			
			// Runs after every label is parented under this transform, so the labels move to the
			// map layer too.
			MoveToLayer( transform, mRegionMapLayer);
			
			mInited = true;
			
			if(Debug.isDebugBuild)
			Debug.Log("PIXEL WIDTH:"+pixelWidth);
		}
		
		private void HandleWorldMapRegionLocationLabelReleased( SelectableMapIcon source )
		{
			WorldMapRegionLocationLabelComponent location 		= source as WorldMapRegionLocationLabelComponent;
			Debug.Log("Region location selected: " + location.location.uid );
			if( OnRegionLocationSelected != null )
				OnRegionLocationSelected( location.location );
		}
		
		private void HandleWorldMapAreaLabelReleased( SelectableMapIcon source )
		{
			WorldMapAreaLabelComponent area 		= source as WorldMapAreaLabelComponent;
			
			if( OnAreaSelected != null )
				OnAreaSelected( area.area );
		}
		
		/// <summary>
		/// Keeps local x within -(pixelWidth + maxRight) and maxRight: with pixelWidth 3584 and
		/// maxRight 100, x is clamped between -3684 and 100.
		/// </summary>
		private void RestrictScroll()
		{
			if( uiCamera == null )
				uiCamera = FindObjectOfType<UICamera>();

			float maxLeft = 0f;
				
			maxLeft = -( pixelWidth + maxRight );
			
			if( transform.localPosition.x > maxRight )
				transform.localPosition = new Vector3( maxRight, transform.localPosition.y, transform.localPosition.z );
			
			if( transform.localPosition.x < maxLeft )
				transform.localPosition = new Vector3( maxLeft, transform.localPosition.y, transform.localPosition.z );
		}
		
		private void MoveToLayer( Transform root, int layer )
		{
			root.gameObject.layer = layer;
			foreach( Transform child in root )
				MoveToLayer( child, layer );
		}
	}
}
