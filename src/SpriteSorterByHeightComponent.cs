/*
 * Keeps a sprite's draw order tied to its height. Start caches the renderer and the starting
 * position and sets the order. Each physics step recomputes the order when y differs from that
 * stored starting y.
 */
using UnityEngine;

public class SpriteSorterByHeightComponent : MonoBehaviour
{
	private SpriteRenderer				renderer;
	private Vector3						oldPosition;

	private void Start()
	{
		renderer						= GetComponent<SpriteRenderer>();
		oldPosition						= transform.position;
		UpdateSortingOrder();
	}

	private void FixedUpdate()
	{
		if(oldPosition.y != transform.position.y)
		{
			UpdateSortingOrder();
		}
	}

	/// <summary>
	/// Round to integer by Y index and set sorting order
	/// </summary>
	private void UpdateSortingOrder()
	{
		// Same formula as the walkers: y = 0 gives −10800, and odd results drop by one to stay
		// even.
		int newSorting				= (Mathf.RoundToInt((transform.position.y + 540) * 20)) * -1;
		if(newSorting % 2 != 0) newSorting--;
		renderer.sortingOrder		= newSorting;
	}
}
