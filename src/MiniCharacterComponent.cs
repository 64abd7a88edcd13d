/*
 * Drives one walker along the node names of its route. Initialise places it, chooses male or
 * female graphics and sets the animator speed. FixedUpdate then turns the sprite and hat toward
 * the current node and steps toward it, resolving names through
 * MiniCharacterManager.GetWaypointTransform. Once the index passes the last node, the object goes
 * back to the manager's RecycleCharacter. LateUpdate orders sprite and hat by height. FixedUpdate
 * does nothing until Initialise supplies a model.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniCharacterComponent : MonoBehaviour
{
	public GameObject				male;
	public GameObject				female;

	private GameObject				currentGender;
	private SpriteRenderer			hat;

	private Sprite[]				hatSprites;

	private MiniCharacterModel		model;
	private MiniCharacterManager	characterManager;

	private int						currentIndex;
	private Transform				currentTarget;

	private Animator				animator;
	private SpriteRenderer			currentRenderer;

	/// <summary>
	/// Adds the end destination to the shared route's node list once, unless it is already the
	/// last node.
	/// </summary>
	public void Initialise(MiniCharacterModel _model, MiniCharacterManager _manager, bool prewarm)
	{
		model						= _model;
		
		//Cache the end destination for the character to be sorted.
		if (model.route.nodeList.Count == 0 || model.route.nodeList[model.route.nodeList.Count - 1] != model.route.endDestination.name)
			model.route.nodeList.Add(model.route.endDestination.name);
		characterManager			= _manager;
		
		if (prewarm)
		{
			// Integer Range excludes the upper bound, so prewarm starts at any node from 0 to
			// Count−1. That includes the end destination, so early characters appear already
			// partway along.
			int randomNodeRouteNumber	= UnityEngine.Random.Range(0,model.route.nodeList.Count);
			currentIndex 				= randomNodeRouteNumber;
			transform.position			= characterManager.GetWaypointTransform(model.route.nodeList[currentIndex]).position;
			transform.parent			= _manager.characterParent;
		}
		else
		{
			//Create the character at the start position.
			currentIndex				= 0;
			// A non-prewarmed character starts at the route's start location and walks to node 0
			// first.
			transform.position			= model.route.startLocation.transform.position;
			transform.parent			= _manager.characterParent;
		}
		
		currentTarget				= characterManager.GetWaypointTransform(model.route.nodeList[currentIndex]);

		SetGraphics ();
		
		if(model.speed > 54)
		{
			// Speed is a float, so this divides without truncation. For example, speed 60 gives
			// 0.667 and speed 54 gives 54/7/10 ≈ 0.771.
			animator.speed = model.speed / 9 / 10;
		}
		else
		{
			animator.speed = model.speed / 7 / 10;
		}
	}

	private void FixedUpdate()
	{
		if(model != null)
		{			
			// An index equal to Count means WalkPath has stepped past the final node.
			if (model.route.nodeList.Count != currentIndex)
			{
				SetAnimation();
				WalkPath ();
			} else
			{
				// RecycleCharacter deactivates this object, which stops further steps until it is
				// respawned.
				characterManager.RecycleCharacter(gameObject, model.route.endDestination);
			}
		}
	}

	/// <summary>
	/// Handles which hat to display given our structured directions
	/// </summary>
	private void SetAnimation()
	{

		// The target is looked up again each step because WalkPath may have advanced the index.
		currentTarget   = characterManager.GetWaypointTransform(model.route.nodeList[currentIndex]);
		
		if(currentTarget.position == transform.position)
		{
			// Standing exactly on the node leaves the previous facing in place.
			return;
		}
		
		Vector3 directionVector		= currentTarget.position - transform.position;
		// Converting into the target node's local space means a rotated waypoint shifts the
		// measured angle.
		Vector3 aDirection			= currentTarget.InverseTransformDirection(directionVector);
		// Atan2 gives degrees in −180..180, with 0 pointing right and 90 pointing up.
		float angle                 = Mathf.Atan2(aDirection.y, aDirection.x) * Mathf.Rad2Deg;
		
		int directionIndex			= 0;
		
		// The eight ranges map to indices 0–7 clockwise from up. For example, 30° gives 1 and −90°
		// gives 4. An angle exactly on a boundary such as 23 or 68 matches no test and keeps index
		// 0.
		if(angle > 68 && angle < 113) directionIndex      = 0; 		// Up
		else if(angle > 23 && angle < 68) directionIndex  = 1;      // Up Right
		else if(angle > 113 && angle < 158) directionIndex= 7;      // Up Left
		else if(angle > -23 && angle < 23) directionIndex = 2;      // Right
		else if(angle > -68 && angle < -23)directionIndex = 3;      // Down Right
		else if(angle > -113 && angle < -68)directionIndex= 4;      // Down
		else if(angle > -158 && angle < -113)directionIndex= 5;     // Down Left
		else if(angle > -180 && angle < -158)directionIndex= 6;     // Left
		else if(angle > 158 && angle < 180) directionIndex= 6;      // Left 
		
		// The hat sheet needs at least 8 sprites, indexed by the same direction value the Animator
		// receives.
		hat.sprite					= hatSprites[directionIndex];
		animator.SetInteger("DirectionIndex", directionIndex);
	}

	/// <summary>
	/// Sets the graphics.
	/// </summary>
	private void SetGraphics ()
	{
		// Only one gender child stays active, scaled by the manager's size for that gender.
		if (model.gender == MiniCharacterModel.Gender.Male)
		{
			currentGender			= male;
			currentGender.transform.localScale 	= characterManager.maleSize;
			female.SetActive (false);
		}
		else 
		{
			currentGender			= female;
			currentGender.transform.localScale 	= characterManager.femaleSize;
			male.SetActive (false);
		}
		
		// Hat, animator and renderer are all read from the active child, so this must come first.
		currentGender.SetActive (true);
		
		//Assign hats.
		hatSprites					= model.hatSprites;		

		
		//Assign hat.
		hat							= currentGender.transform.Find ("Hat").GetComponent<SpriteRenderer> ();
		//Assign animations.
		animator					= currentGender.GetComponent<Animator> ();
		currentRenderer				= currentGender.GetComponent<SpriteRenderer> ();
		// Each walker gets the material chosen for its model, giving characters different looks.
		currentRenderer.material	= model.mat;
	}

	private void WalkPath()
	{
		// Vector2 drops z. Each physics step moves speed/10000 units, e.g. 0.006 for speed 60.
		Vector2 targetPosition 		= characterManager.GetWaypointTransform(model.route.nodeList[currentIndex]).position;
		
		//Move to target.
		transform.position 			= Vector3.MoveTowards (transform.position, targetPosition, (model.speed / 10000));
			
		//Check if reached target.
		float distance 				= Vector3.Distance(transform.position, targetPosition) * 100;
		
		// Distance is scaled by 100, so a distanceFactor of 11 counts arrival within 0.11 units.
		if (distance < model.distanceFactor)
		{
			// On the last node the index is only advanced, because no further target exists and
			// FixedUpdate then recycles.
			if (currentIndex + 1 == model.route.nodeList.Count) 
			{
				currentIndex++;
			}
			else if (currentIndex != model.route.nodeList.Count) 
			{
				currentIndex++;
				currentTarget	= characterManager.GetWaypointTransform(model.route.nodeList[currentIndex]);
			}
		}
	}

	private void LateUpdate()
	{
		// Lower y gives a higher order, so nearer characters draw in front. For example, y = 0
		// gives −10800, and y = 1.03 gives −10821, which becomes −10822.
		int newSorting				= (Mathf.RoundToInt((transform.position.y + 540) * 20) * -1);
		// Forcing an even order leaves the odd value just above it free for the hat.
		if(newSorting % 2 != 0) newSorting--;
		
		currentRenderer.sortingOrder= newSorting;
		hat.sortingOrder			= currentRenderer.sortingOrder + 1;
	}


}
