/*
 * Spawns and recycles the area's walkers. Start indexes the WaypointHolder children by name, then
 * creates characterAmount prewarmed walkers from the prefab. Each model gets a random route,
 * speed, gender, hats and material from AreaAnimationController. A finished walker is deactivated
 * and queued, and about two seconds later it is respawned on a new random route with a new random
 * look. OnEnable respawns anything still queued at once.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class MiniCharacterManager : MonoBehaviour
{
	public GameObject						miniCharacter;
	
	public Transform						characterParent;
	
	[SerializeField]
	private int 							characterAmount;

	public Vector2							maleSize;
	public Vector2							femaleSize;

	/// <summary>
	/// Base speeds; each pick is tripled in CreateMiniCharacterModel.
	/// </summary>
	public int[]							characterSpeed;

	[Serializable]
	public class HatSheet
	{
		public string		name;
		public Sprite[]		hatSprites;
	}
	
	private float 							spawnTimer = 0f;
	
	//Cache all of the nodes, for performance.
	private Dictionary<string, Transform>	nodes 		= new Dictionary<string, Transform>();
	
	[SerializeField]
	private WayPointLocation[] 				locations 	= new WayPointLocation[0];

	public List<MiniCharacterComponent>		availableCharacterPool = new List<MiniCharacterComponent>();

	/// <summary>
	/// Walkers waiting to respawn, oldest first.
	/// </summary>
	private List<CharacterHolder>			characterHolder = new List<CharacterHolder>();
	
	private void Start()
	{
		for (int i = 0; i < locations.Length; i++)
		{
			WayPointLocation location 	= locations[i].GetComponent<WayPointLocation>();
		}

		//Generate all of the paths available
		LoadNodes();
		
		// Runs after LoadNodes because each Initialise resolves waypoint names through nodes.
		for (int i = 0; i < characterAmount; i++)
		{
			SpawnCharacter(true);
		}
	}

	private void OnEnable()
	{
		// Walking backward keeps the remaining indices valid as entries are removed.
		for (int i = characterHolder.Count - 1; i >= 0; i--)
		{
			SpawnCharacter(characterHolder[i].character, characterHolder[i].locationToExclude);
			characterHolder.Remove(characterHolder[i]);
		}

	}
	
	private void SpawnCharacter(bool prewarm)
	{
		WayPointLocation location	= GetRandomDestination(null);
		Route startRoute 			= location.GetRoute();
		
		WayPointLocation destination	= startRoute.endDestination.GetComponent<WayPointLocation>();		
		
		// Prewarm spawns instantiate new objects, while recycled walkers reuse theirs through the
		// public overload.
		CreateMiniCharacter(startRoute, null, prewarm);
	}
	
	//Create a character from the objectpool!
	public void SpawnCharacter(GameObject character, Transform locationToExclude)
	{
		character.SetActive(true);
		WayPointLocation location	= GetRandomDestination(locationToExclude);
		MiniCharacterComponent model= character.GetComponent<MiniCharacterComponent>();

		Route startRoute 			= location.GetRoute();
		
		MiniCharacterModel miniCharacter = CreateMiniCharacterModel(startRoute);
		// Without prewarm, a reused walker starts at its route's start location.
		model.Initialise(miniCharacter, this, false);
		
	}
	
	public void CreateMiniCharacter(Route route, MiniCharacterModel _model, bool prewarm)
	{

		GameObject miniCharacterObject	= Instantiate( miniCharacter ) as GameObject;
		
		MiniCharacterComponent model = miniCharacterObject.GetComponent<MiniCharacterComponent>();
		
		MiniCharacterModel miniCharacterModel;

		// A null model means the walker gets a fresh random look and speed.
		if(_model == null)
		{
			miniCharacterModel = CreateMiniCharacterModel(route);
		}
		else
		{
			miniCharacterModel = _model;
		}

		model.Initialise(miniCharacterModel, this, prewarm);
	}

	public MiniCharacterModel CreateMiniCharacterModel(Route route)
	{
		// DEFAULT SPEED
		float characterMovementSpeed = characterSpeed[Random.Range(0, characterSpeed.Length)] * 3;
		
		// DEFAULT DISTANCE
		float characterMovementDistance = 11f;
		
		
		// RANDOM GENDER
		MiniCharacterModel.Gender miniCharacterGender;
		// Random.value lies in 0..1, giving a near-even split between genders.
		if (UnityEngine.Random.value < 0.5)
		{
			miniCharacterGender = MiniCharacterModel.Gender.Male;
		}
		else
		{
			miniCharacterGender = MiniCharacterModel.Gender.Female;
		}

		Material mat;
		// AreaAnimationController.Init must have run, or these lookups have no data.
		Sprite[] hatSprites = AreaAnimationController.Instance.GetRandomHatSprites(miniCharacterGender);
		mat = AreaAnimationController.Instance.GetRandomCharacterMaterial(miniCharacterGender);
		
		MiniCharacterModel miniCharacter = new MiniCharacterModel(route, miniCharacterGender, characterMovementSpeed, characterMovementDistance, mat, hatSprites);
		
		return miniCharacter;
	}
	
	public WayPointLocation GetRandomDestination(Transform locationToExclude)
	{
		
		// The pick is uniform over every entry; with 4 locations each has a 1 in 4 chance.
		WayPointLocation selectedLocation = locations[Random.Range(0, locations.Length)];
		
		return selectedLocation;
	}

	public Transform GetWaypointTransform(String index)
	{
		if(!nodes.ContainsKey(index))
		{
			// After this log, the indexer below throws KeyNotFoundException for the missing name.
			Debug.LogError("MiniCharacterManager - Node missing" + index);
		}
		
		return nodes[index];
	}

	//Gather all of the WayPoints.
	private void LoadNodes()
	{
		Transform nodeHolder 	= transform.FindChild("WaypointHolder");
		
		foreach (Transform child in nodeHolder)
		{
			// Waypoint child names must be unique, since Add throws on a duplicate key.
			nodes.Add(child.name, child);
		}
	}

	public class CharacterHolder {
		public GameObject character;
		public Transform locationToExclude;

		public CharacterHolder(GameObject _character, Transform _locationToExclude)
		{
			character = _character;
			locationToExclude = _locationToExclude;
		}
	}

	public void RecycleCharacter(GameObject character, Transform locationToExclude)
	{
		character.SetActive(false);
		CharacterHolder characterHolder = new CharacterHolder(character, locationToExclude);
		this.characterHolder.Add(characterHolder);
		// Each recycle starts its own delay, so several can be pending at once.
		StartCoroutine("SpawnDelay");
	}

	private IEnumerator SpawnDelay()
	{
		yield return new WaitForSeconds(2f);
		// Each delay takes the oldest entry. For example, two walkers recycled 0.5 s apart respawn
		// at 2 s and 2.5 s, in order.
		SpawnCharacter(characterHolder[0].character, characterHolder[0].locationToExclude);
		characterHolder.Remove(characterHolder[0]);
	}
	
}
