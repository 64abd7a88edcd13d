/*
 * Shows one world-map area marker: a name label, a buy-in label with a shadow copy, a background
 * tinted by Open, and a marked state that animates babe and balloon. Awake puts the marker into
 * its scaled-down, closed, unmarked look. Start needs area assigned before it runs; otherwise it
 * logs an error and disables the component. An area with no locations counts as coming soon: it
 * shows a lock and ignores clicks.
 */
using UnityEngine;
using Holoville.HOTween;

namespace com.norvira.gop_tt.client.worldnav.view
{
		using com.norvira.gop_tt.client.worldnav.model;

		public class WorldMapAreaLabelComponent : SelectableMapIcon
		{
				public UILabel label_one;
				public UILabel label_two;
				public UILabel label_two_shadow;

				public UISprite background;

				public Transform button_one;
				public Transform babe;
				public Transform balloon;

				public Transform lockIcon;
				/// <summary>
				/// Unmarked scale of button_one; unmarking restores it.
				/// </summary>
				Vector3 scaleDown = new Vector3(0.8f, 0.8f, 1f);
				
				Area mArea = null;

				public Area area
				{
						get 
						{
								return mArea;
						}
						set
						{
								mArea = value;
						}
				}

				UIDragObject dragObject;
								
				bool comingSoon = false;

				bool markStatus = false;
				
				void Awake()
				{
						button_one.localScale = scaleDown;
						Open(false);
						NGUITools.SetActive(babe.gameObject, false);
						NGUITools.SetActive(balloon.gameObject, false);
						NGUITools.SetActive(lockIcon.gameObject, false);
				}
				
				void Start()
				{						
						if (mArea == null)
						{
								Debug.LogError("Area not set!");
								enabled = false;                
								return;
						}

						SetArea();
				}

				private void SetArea()
				{						
						// With a parent, dragging this marker moves the parent instead.
						if(transform.parent) {
							dragObject = GetComponent<UIDragObject>();
							dragObject.target = transform.parent;
						}

						// Only the area with this uid registers a HintPosition under that name.
						if(mArea.uid.Equals("r0a1")) {
							HintPosition tempComp = gameObject.AddComponent<HintPosition>();
							tempComp.AddName("EnterBeginnersLake");
						}
										label_one.text = Singleton<LocalizationController>.Instance.Localize (label_one, mArea.languageKey);
										
										// An empty locations array is the only case that marks the
										// area as coming soon.
										comingSoon = mArea.locations.Length == 0 ? true : false;
										
										string text = string.Empty;
										string shadow = string.Empty;
										
										if(comingSoon)
										{
												NGUITools.SetActive(lockIcon.gameObject, true);
												
												text = Singleton<LocalizationController>.Instance.Localize (label_two, "worldmap_comingsoon");
												shadow = Singleton<LocalizationController>.Instance.Localize (label_two_shadow, "worldmap_comingsoon");
										}
										else if(mArea.maxBuyin > mArea.minBuyIn)
										{												
												// Areas short-format numbers with a threshold of
												// 10000; location labels use 1000.
												text = shadow = "$" + UITools.ShortFormatNumber(mArea.minBuyIn, 10000) +
														" - $" + 
														UITools.ShortFormatNumber(mArea.maxBuyin, 10000);
										}
										else
										{
												text = shadow = "$" + UITools.ShortFormatNumber(mArea.minBuyIn, 10000);
										}
										
										label_two.text = text;
										label_two_shadow.text = shadow;
				}

				/// <summary>
				/// Skips the call when the requested state is already active. With a delay, babe
				/// scales in at 1.5s and balloon at 1.75s; without one, they start at 0s and 0.25s.
				/// Once babe finishes scaling in, a looping punch-scale starts; unmarking stops
				/// that punch by name and shrinks the button back.
				/// </summary>
				public void MarkArea(bool _on, bool _addDelay)
				{
						if(_on) {
								if(markStatus) return;
								
								button_one.localScale = Vector3.one;
								float opendelay = !_addDelay ? 0 : 1.5f;
								float balloonDelay = !_addDelay ? 0.25f : 1.75f; 
								
								NGUITools.SetActive(babe.gameObject, true);
								NGUITools.SetActive(balloon.gameObject, true);
								
								HOTween.From(babe, 0.25f, new TweenParms().Prop("localScale", Vector3.zero)
																													.Delay(opendelay)
																													.Ease(EaseType.EaseInCubic)
																													.OnComplete(StartPunchScale)
																													);
								
								HOTween.From(balloon, 1.5f, new TweenParms().Prop("localScale", Vector3.zero)
																														.Delay(balloonDelay)
																														.Ease(EaseType.EaseInOutElastic)
																												);
						}
						else {
								if(!markStatus) return;
								
								NGUITools.SetActive(babe.gameObject, false);
								NGUITools.SetActive(balloon.gameObject, false);

								iTween.StopByName(button_one.gameObject, "worldMapPunch");
								button_one.localScale = scaleDown;
						}
			
						markStatus = _on;
				}

				public void Open(bool _toggle)
				{
						if(_toggle) {
								background.color = new Color32(218, 54, 53, 255);
						}
						else {
								background.color = new Color32(131, 121, 126, 255); 
						}
				}

				/// <summary>
				/// The "worldMapPunch" name must match the one MarkArea passes to StopByName, or
				/// the loop keeps running after unmarking.
				/// </summary>
				private void StartPunchScale()
				{
						iTween.PunchScale(button_one.gameObject, iTween.Hash("name", "worldMapPunch",
											"amount",new Vector3(0.25f, 0.25f, 0f),
											"time", 1f,
											"delay", 1f,
											"looptype", "loop"));
				}

				/// <summary>
				/// Coming-soon areas swallow the click before the base selection logic runs.
				/// </summary>
				public override void OnClick ()
				{
						if(comingSoon) return;
					
						base.OnClick();
				}
		}
}
