using UnityEngine;

public class InfiniteItemBehavior : MonoBehaviour
{
	public UILabel label; //Reference to the label component on the item
	public UITexture imageTexture; //Reference to the texture component on the item
	public UIPanel panel;
	public InfiniteListPopulator listPopulator; //Reference to the InfiniteListPopulator component in the scene
	public int itemNumber; 	//The number the item is in the list - for example, the first item created is 0, the second is 1, and so on.
	public int itemDataIndex; //The number we want to display
	private BoxCollider thisCollider; //Reference to the collider
	private bool isVisible = true;	//Boolean that controls whether the item is visible on screen or not
	
	void Start ()
	{
		thisCollider = GetComponent<BoxCollider>();				
		// Forces unit scale whatever the item was spawned with.
		transform.localScale = new Vector3(1,1,1);
	}
	
	//Check when the item becomes visible or invisible.
	void Update ()
	{
		//Only call CheckVisibilty if the panel has been moving - saves processing power
		if (Mathf.Abs(listPopulator.draggablePanel.currentMomentum.y) > 0 )
		{
			CheckVisibilty();
		}
	}
	
	public bool verifyVisibility()
	{
		return panel.IsVisible (label);
	}
	
	//OnClick, run the item clicked function
	void OnClick ()
	{
		// Clicks and presses report the displayed data index, not the slot number.
		listPopulator.itemClicked(itemDataIndex);
	}
	
	//Do nothing on drag
	void OnDrag (Vector2 delta)
	{
	}
	
	//Call the function when I am pressed
	void OnPress (bool isDown)
	{
		listPopulator.itemIsPressed (itemDataIndex, isDown);
	}
	
	void CheckVisibilty ()
	{
		// Visibility is judged by the texture, while verifyVisibility uses the label.
		bool currentVisibility = panel.IsVisible (imageTexture);
		//Only do something if the visibility has changed
		if (currentVisibility != isVisible)
		{
			//Set invisible or visible and renable the collider if visible
			isVisible = currentVisibility;
			// Off-screen items stop taking clicks.
			thisCollider.enabled = isVisible;
			
			//If invisible, move me accordingly
			if (!isVisible)
			{
				// The populator recycles by slot number.
				StartCoroutine(listPopulator.ItemIsInvisible(itemNumber));
			}
		}
	}
	
	public void Reset()
	{
		// An item seen visible on the next check becomes visible without an ItemIsInvisible call.
		isVisible = false;
		
		// Reset can run before Start has fetched the collider.
		if(thisCollider != null)
		{
			thisCollider.enabled = true;
		}
	}
}
