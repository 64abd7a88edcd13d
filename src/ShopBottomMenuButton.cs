/*
 * Drives one category tab in the shop's bottom menu. It shows the category's localized label and
 * shows a stripes sprite only when the category's tags include 53. It sizes its collider and
 * sprites to a given width. It switches between an active look and a normal look: the active look
 * has a lighter background, an overlay drawn one depth higher, opaque stripes and the tab raised
 * 25 units. The menu component calls Activate and Deactivate when the base class's toggle event
 * fires.
 */
using UnityEngine;
using Holoville.HOTween;

public class ShopBottomMenuButton : ShopMenuButtonBase
{
	public UILabel Label;
	public UISprite Background;
	public UISprite Overlay;
	public UISprite Stripes;
	
	private Vector3 orgPosition;
	private Vector3 targetPosition;
	
	private Color32 activeColor = new Color32(117, 69, 150, 255);
	private Color32 normalColor = new Color32(77, 46, 108, 255);
	private Color32 stripesOn = new Color32(255, 255, 255, 255);
	private Color32 stripesOff = new Color32(255, 255, 255, 130);
	
	private int normalDepth = 3;
	private int activeDepth = 4;
	
	private BoxCollider mCollider;
	
	void Awake()
	{
		mCollider = GetComponent<BoxCollider>();
		SetStripes(false);
	}
	
	public void Activate(bool _instant)
	{
		activated = true;
		Background.color = activeColor;
		Overlay.depth = activeDepth;
		
		//Adjust Y
		orgPosition = targetPosition = transform.localPosition;
		orgPosition.y = 0;
		targetPosition.y += 25;
		
		
		Stripes.color = stripesOn;
		
		transform.localPosition = targetPosition;
		if (!_instant)
		{
			// HOTween.From snaps to orgPosition and animates back over half a second, so the tab
			// ends at targetPosition whether or not the move is instant.
			HOTween.From(transform, 0.5f, new TweenParms().Prop("localPosition", orgPosition));
		}
	}
	
	
	public void Deactivate(bool _instant)
	{
		activated = false;
		Background.color = normalColor;
		Overlay.depth = normalDepth;
		Stripes.color = stripesOff;
		
		transform.localPosition = orgPosition;
		
		if (!_instant)
		{
			HOTween.From(transform, 0.5f, new TweenParms().Prop("localPosition", targetPosition));
		}
	}
	
	
	public void SetCatergoryData(CategoryData _categoryData)
	{
		categoryData = _categoryData;
		
		SetStripes(false);
		
		for (int i = 0; i < categoryData.tags.Count; i++) 
		{
			if (categoryData.tags[i] == 53)
			{
				SetStripes(true);
				break;
			}
		}
		
		SetLabel();
	}
	
	
	void SetLabel()
	{
		Label.text = Localization.Get(categoryData.languageKeyLabel);
	}
	
	
	public void SetWidth(int _width)
	{
		Vector3 tempSize = mCollider.size;
		// The collider is 6 units wider than the background and the overlay is 40 wider; for
		// example, width 200 gives a 206 collider and a 240 overlay.
		tempSize.x = _width + 6;
		mCollider.size = tempSize;
		
		Background.width = _width;
		Overlay.width = _width + 40;
		Stripes.width = _width;
	}
	
	
	void SetStripes(bool _on)
	{
		NGUITools.SetActive(Stripes.gameObject, _on);
	}
	
	
	public override void ButtonPressed() 
	{
		base.ButtonPressed();
	}
	
	
	public override void ButtonPressedInstant()
	{
		base.ButtonPressedInstant();
	}
}
