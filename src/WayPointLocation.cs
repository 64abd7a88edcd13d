/*
 * Holds this location's outgoing routes and marks itself as the start of each one in Start.
 * GetRoute returns one of them with equal odds.
 */
using UnityEngine;

public class WayPointLocation : MonoBehaviour
{
	[SerializeField]
	private Route[]					routes = new Route[0];

	
	private void Start ()
	{
		for (int i = 0; i < routes.Length; i++)
		{
			routes[i].startLocation = transform;
		}
	}
	
	public Route GetRoute()
	{
		Route selectedRoute = routes[Random.Range(0, routes.Length)];
		return selectedRoute;
	}
	
}
