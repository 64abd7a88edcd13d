/*
 * Shows one region location on the world map as a clickable label: its localized name, a price
 * range or status line, a lock for locations the player can't enter yet, and either a default dot
 * or an icon loaded from the location's template URL. WorldMapComponent assigns location right
 * after instantiating the label, and updateAccess fills everything from that model, first in Start
 * and again whenever a maintenance notice or level change makes checkLocationAccess return true.
 * MarkArea plays a pop-in highlight, and OnClick ignores clicks while access is blocked.
 */
using System;
using UnityEngine;

using com.norvira.gop_tt.client.worldnav.model;

using Holoville.HOTween;

namespace com.norvira.gop_tt.client.worldnav.view
{
	public class WorldMapRegionLocationLabelComponent : SelectableMapIcon
	{
		public UILabel label_one;
	    public UILabel label_two;
	    public UILabel label_two_shadow;
	    
		private RegionLocation mLocation;
		
		//! markers
		public Transform babe;  
		public Transform balloon;
		
		public Transform lockIcon;
		public Transform blackjackIcon;
		
		public Transform DotNormal;
		public UITexture DotExternal;    
		
		public Transform DotSpinAndPlay;
		public Transform DotChallenges;
		
		public RegionLocation location { get { return mLocation; } set { mLocation = value; } }
		
		private UIDragObject dragObject;
		
		private bool comingSoon;
		
		/// <summary>
		/// Awake runs during Instantiate, before location is assigned, so it only subscribes to
		/// events and hides every marker; setup that needs the model waits for Start.
		/// </summary>
		private void Awake()
		{
			UserGameInfo.Instance.OnSaloonMaintenance += CheckBuildingStatus;
			UserGameInfo.Instance.OnLevelChanged += OnLevelUp;
			
			NGUITools.SetActive( babe.gameObject, false );
			NGUITools.SetActive( balloon.gameObject, false );
			NGUITools.SetActive( lockIcon.gameObject, false );
			NGUITools.SetActive( blackjackIcon.gameObject, false );
			NGUITools.SetActive( DotNormal.gameObject, false );
			NGUITools.SetActive( DotExternal.gameObject, false );
			NGUITools.SetActive( DotSpinAndPlay.gameObject, false );
			NGUITools.SetActive( DotChallenges.gameObject, false );
		}
		
		private void Start()
		{
			updateAccess();
		}

		private void updateAccess(){
			
			// Without a model the label can't be filled, so it logs an error and disables the
			// component.
			if( mLocation == null )
			{
				Debug.LogError("mLocation not set!");
				enabled = false; 
				return;
			}
			
			// Removed before subscribing, since this runs again after each passing access check,
			// so the handler stays attached once. OnDestroy removes it.
			UserGameInfo.Instance.OnLanguageChanged -= updateLanguage;
			UserGameInfo.Instance.OnLanguageChanged += updateLanguage;

			// The default dot shows unless an external icon texture is already present.
			NGUITools.SetActive( DotNormal.gameObject, DotExternal.mainTexture == null );
			NGUITools.SetActive( DotExternal.gameObject, DotExternal.mainTexture != null );
			
			// Drags that start on the label move the parent map instead, so labels don't block
			// scrolling; this needs a UIDragObject on the label's GameObject.
			if( transform.parent )
			{
				dragObject = GetComponent<UIDragObject>();
				dragObject.target = transform.parent;
			}

			// The icon is fetched only while no texture is set, so reruns don't load it again;
			// backslashes are stripped from the URL first, and the callback swaps the dot for the
			// image once a texture arrives.
			if( location.pokerTemplate != null && DotExternal.mainTexture == null && location.pokerTemplate.locationIconUrl != string.Empty ){
				
				ExternalImageLoader.Instance.LoadImageFromWWWOrCache(location.pokerTemplate.locationIconUrl.Replace("\\", string.Empty), delegate(Texture tex) {
					DotExternal.mainTexture = tex;
					
					if(DotExternal.mainTexture != null){
						NGUITools.SetActive(DotNormal.gameObject, false);
						NGUITools.SetActive(DotExternal.gameObject, true);
					}
				}, string.Empty, false);
			}
			
	        string tMinMax;
	        Location.LocationType locationType = location.type;
	        // Spin-and-play shows its own buy-in pair and its own dot instead of the default one,
	        // blackjack shows bet limits plus its icon, and every other type shows minBuyin to
	        // maxBuyin.
	        switch ( locationType )
	        {
	            case Location.LocationType.SPIN_AND_PLAY_SALOON:
	                NGUITools.SetActive( DotSpinAndPlay.gameObject, true );
	                NGUITools.SetActive( DotNormal.gameObject, false );
	                tMinMax = "$" + UITools.ShortFormatNumber( location.spinPlayMinBuyin, 1000 ) + " - $" + UITools.ShortFormatNumber( location.spinPlayMaxBuyin, 1000 );
	                break;
	            case Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON:
	                NGUITools.SetActive( DotChallenges.gameObject, true );
	                tMinMax = "$" + UITools.ShortFormatNumber( location.minBuyin, 1000 ) + " - $" + UITools.ShortFormatNumber( location.maxBuyin, 1000 );
	                break;
	            case Location.LocationType.BLACKJACK_SALOON:
	                tMinMax = "$" + UITools.ShortFormatNumber( location.minBet, 1000 ) + " - $" + UITools.ShortFormatNumber( location.maxBet, 1000 );
	                NGUITools.SetActive( blackjackIcon.gameObject, true );
	                break;
				default:
					tMinMax = "$" + UITools.ShortFormatNumber( location.minBuyin, 1000 ) + " - $" + UITools.ShortFormatNumber( location.maxBuyin, 1000 );
					break;
	        }
			
			label_one.text 			= Localization.Get( mLocation.languageKeyName );
	        label_two.text 			= tMinMax;
	        label_two_shadow.text 	= tMinMax;
			
	        // Hiding the lock first means a rerun after access is granted removes it; the switch
	        // below overrides the price line only for the three blocked flags.
	        NGUITools.SetActive( lockIcon.gameObject, false );
	        
	        switch( mLocation.accessFlag )
	        {
	            case Location.ACCESS_FLAG.NO_ACCES_MAINTENANCE:
	                label_two.text 			= "Maintenance";
	                label_two_shadow.text 	= "";          
	                break;
	            case Location.ACCESS_FLAG.NO_ACCES_COMINGSOON:
	                label_two.text 			= Localization.Get("worldmap_comingsoon");
	                label_two_shadow.text 	= "";         
	                break;
	            case Location.ACCESS_FLAG.NO_ACCESS:
	                // A locked location shows the template's required level on both the label and
	                // its shadow.
	                label_two.text 			= Localization.Get("worldmap_level") + " " + location.pokerTemplate.level;
	                label_two_shadow.text 	= Localization.Get("worldmap_level") + " " + location.pokerTemplate.level;
	                NGUITools.SetActive( lockIcon.gameObject, true );
	                break;
	        }
		}
		
	    /// <summary>
	    /// Refreshes only the name, and only while the label is active.
	    /// </summary>
	    private void updateLanguage()
		{ 
			if(!NGUITools.GetActive( gameObject ))
				return;

			label_one.text = Localization.Get( mLocation.languageKeyName );
		}
	
		/// <summary>
		/// Passing true shows babe and balloon and scales them up from zero after delays of 1.5 s
		/// and 1.75 s, the balloon with an elastic ease; passing false hides babe.
		/// </summary>
		public void MarkArea( bool _on )
		{
			if ( _on )
			{
				NGUITools.SetActive( babe.gameObject, true );
				NGUITools.SetActive( balloon.gameObject, true );
				HOTween.From( babe, 0.25f, new TweenParms()
				             .Prop( "localScale", Vector3.zero )
				             .Delay( 1.5f ).Ease( EaseType.EaseInCubic ));
				HOTween.From( balloon, 1.5f, new TweenParms()
				             .Prop( "localScale", Vector3.zero )
				             .Delay( 1.75f )
				             .Ease( EaseType.EaseInOutElastic ));
			}
			else
			{
				NGUITools.SetActive( babe.gameObject, false );
				NGUITools.SetActive( balloon.gameObject, true );
			}
		}
		
		private void ResetDepth()
		{
			babe.GetComponent<UISprite>().depth = 3;
		}  
		
	    /// <summary>
	    /// Clicks are dropped for the three blocked access flags and while comingSoon is set; any
	    /// other flag passes the click to SelectableMapIcon.
	    /// </summary>
	    public override void OnClick()
		{
	        switch ( mLocation.accessFlag )
	        {
	            case Location.ACCESS_FLAG.NO_ACCESS:
	            case Location.ACCESS_FLAG.NO_ACCES_MAINTENANCE:
	            case Location.ACCESS_FLAG.NO_ACCES_COMINGSOON:
	                return;
	            default:
	                if ( comingSoon )
	                    return;
	                base.OnClick();
	                break;
	        }
		}
		
		
	    /// <summary>
	    /// Unsubscribes from all three events, but only while a UserGameInfo instance exists.
	    /// </summary>
	    private void OnDestroy()
		{   
	        if ( UserGameInfo.HasInstance() )
	        {
				UserGameInfo.Instance.OnLanguageChanged -=	updateLanguage;
				UserGameInfo.Instance.OnSaloonMaintenance -= CheckBuildingStatus;
	            UserGameInfo.Instance.OnLevelChanged -= OnLevelUp;
	        }
		}

		
	    /// <summary>
	    /// A level change rechecks access the same way a maintenance notice does.
	    /// </summary>
	    private void OnLevelUp( int level )
		{   
	        CheckBuildingStatus();
		}
	
	    /// <summary>
	    /// The label is refreshed only when checkLocationAccess returns true; a false result leaves
	    /// the current display as it is.
	    /// </summary>
	    private void CheckBuildingStatus()
		{   
			if(mLocation != null)
			{
				bool LocationCompletedSuccessFul = mLocation.checkLocationAccess();
				if( LocationCompletedSuccessFul )
					updateAccess();
			}
			else
			{
				Debug.LogWarning("mLocation is Null: " + gameObject.name);
			}
		}
	}
}
