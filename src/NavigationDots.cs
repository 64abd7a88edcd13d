/*
 * Page indicator dots. NavigationHolder clones a template NavigationDot until there is one per
 * page and lays the dots out in a row centered on the holder. NavigationDot switches between its
 * on and off sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavigationDot : MonoBehaviour 
{
	public UISprite off;
	public UISprite on;
	
	public void SetInactive() {
			off.gameObject.SetActive(true);
			on.gameObject.SetActive(false);
	}

	public void SetActive() {
			off.gameObject.SetActive(false);
			on.gameObject.SetActive(true);
	}
}
public class NavigationHolder : MonoBehaviour 
{
	public NavigationDot dot;
	private List<NavigationDot> dots = new List<NavigationDot>();
	private int amountActivePages;
	private int DOT_WIDTH = 60;

	void Awake () 
	{
		// The template is hidden and kept as dot 0, so clones start inactive until SetNavigation
		// shows them.
		dot.gameObject.SetActive(false);
		dots.Add(dot);
	}

	public void SetPage(int page)
	{
		NavigationDot d = null;
		for (int i = 0; i < dots.Count; i++) 
		{
			d = dots[i];
			d.SetInactive();
		}
		// page must be below the number of created dots, or the index throws.
		d = dots[page];
		d.SetActive();
	}

	public void SetNavigation(int pages = 4) 
	{
		if (pages>1) 
		{
			gameObject.SetActive(true);
			if (pages > dots.Count) 
			{
				int dotsToMake = pages - dots.Count;
				for (int i = 0; i < dotsToMake; i++) 
				{
					GameObject go = Instantiate(dot.gameObject) as GameObject;
					go.transform.parent = transform;
					go.transform.localScale = Vector3.one;

					dots.Add(go.GetComponent<NavigationDot>());
				}
			}

			for (int i = pages; i < dots.Count; i++) 
			{
				NavigationDot d = dots[i];
				d.gameObject.SetActive(false);
			}


			for (int i = 0; i < pages; i++) 
			{
				NavigationDot d = dots[i];
				d.gameObject.SetActive(true);

				d.transform.localPosition = new Vector3(DOT_WIDTH * i, 0, d.transform.localPosition.z);
			}

			amountActivePages = pages;		
			// Centers the row: with 4 pages the dots sit at 0, 60, 120 and 180, and the holder
			// moves to x = -90.
			transform.localPosition = new Vector3(-((amountActivePages-1) * DOT_WIDTH * 0.5f), transform.localPosition.y, transform.localPosition.z);
			
		}else{

			gameObject.SetActive(false);
		}
	}
}
