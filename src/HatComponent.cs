using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using com.norvira.utility;

/// <summary>
/// Index 0 is the main idle, index 1 the win animation, and any later entries are alternate idles.
/// </summary>
public class HatComponent : MonoBehaviour {

	[SerializeField]
	private List<HatAnimationModel> animationModels;	// A list containing all animation models
	[SerializeField]
	private int minimumCyclesRequired;					// The minimum amount of idle cycles required before playing an alternate idle
	[SerializeField]
	private float animationChance;						// A value from 1-100 indicating how often the idle should play 
	public Transform		    PinPosition;
	
	[HideInInspector]
	public HatAnimationModel	currentModel;						// Our current model, this will be constantly swapped between

	[HideInInspector]
	public SkeletonAnimation    spineAnimation;						// The animation state of our current model

	private string				currentlyPlaying;					// Debugging, used to know our current name 
	private bool				hasMultipleIdleStates;				// At least 2 idle animations are present
	private bool				hasAudio;							// We have audio clips mixed throughout our animations
	private AudioSource			source;								// The main audio source
	private int					idleCycles;							// A count for how many idle cycle have been played

	/// <summary>
	/// Load data, initialise any delegates
	/// </summary>
	private void Start()
	{
		// The handlers must be hooked before the first PlayIdleAnimation so its start event sets
		// speed, particles and sound.
		spineAnimation = GetComponent<SkeletonAnimation>();
		spineAnimation.state.Start += OnAnimationStart;
		spineAnimation.state.Complete += OnAnimationComplete;

		// Alternate idles exist only beyond index 1, so at least three models are needed to
		// randomise.
		if(animationModels.Count > 2)
		{
			hasMultipleIdleStates = true;
		}
		
		for(int i = 0; i < animationModels.Count; i++)
		{
			if(animationModels[i].soundEffect != null)
			{
				hasAudio = true;
				// Adds one AudioSource per model that has a sound, so source ends up as the last
				// one added.
				source = gameObject.AddComponent<AudioSource>();
			}
		}

		PlayIdleAnimation(0);
	}

	/// <summary>
	/// Prepares idle animation
	/// </summary>
	/// <param name="modelIndex">Model index.</param>
	public void PlayIdleAnimation(int modelIndex)
	{

		// Both idle and win pass their own loop flag to SetModel; this field is set as well.
		spineAnimation.loop = true;
		
		// Choosing an alternate idle resets the cycle count, so the main idle must play the
		// minimum cycles again before the next switch.
		if(modelIndex != 0)
		{
			idleCycles = 0;
		}

		SetModel(modelIndex, true);
	}

	/// <summary>
	/// Plays our win animation
	/// </summary>
	public void PlayWinAnimation()
	{
		// With only one model there is no win animation, so the idle keeps looping.
		if(animationModels.Count > 1)
		{
			// A null animation name at index 1 means no win animation is set up, so it falls back
			// to the main idle.
			if(animationModels[1].animationState != null)
			{
				SetModel(1, false);
			}
			else
			{
				PlayIdleAnimation(0);
			}
		}
		else
		{
			SetModel(0, true);
		}

	}

	/// <summary>
	/// Retrieves a string based on the provided index
	/// </summary>
	/// <returns>The animation object name.</returns>
	/// <param name="index">Index.</param>
	public string GetAnimationStateName(int index)
	{
		// Throws if index is outside the list; ChameleonEffect calls this with 1.
		return animationModels[index].animationState;
	}

	/// <summary>
	/// Initialises our animation based on our current animation's parameters
	/// </summary>
	/// <param name="trackEntry">Track entry.</param>
	private void OnAnimationStart(TrackEntry trackEntry)
	{

		// Fires for every start, including each loop of a looping track, so speed, particles and
		// sound repeat per cycle.
		spineAnimation.timeScale = currentModel.animationSpeed;
		currentlyPlaying = currentModel.animationState;
		
		if(currentModel.particleEffect.Length != 0)
		{
			EmitHatParticles(true);
		}
		
		// Both checks are needed: source is only created when some model has a clip.
		if(currentModel.soundEffect && hasAudio)
		{
			PlayAudioClip(currentModel.soundEffect);
		}
	}

	/// <summary>
	/// Once our animation has finished, assign any other animations to be played
	/// </summary>
	/// <param name="trackEntry">Track entry.</param>
	private void OnAnimationComplete(TrackEntry trackEntry)
	{
		// Stops emission but leaves live particles to fade out.
		EmitHatParticles(false);
		
		if(hasMultipleIdleStates)
		{
			IdleRandomise();
		}
		else
		{
			PlayIdleAnimation(0);
		}
	}

	/// <summary>
	/// Plays an animation clip
	/// </summary>
	/// <param name="clip">Clip.</param>
	private void PlayAudioClip(AudioClip clip)
	{
		// The clip is skipped entirely while sound effects are muted, not played silently.
		if(!SoundEngine.Instance.MuteSFX)
		{
				source.Stop();
				source.volume = 0.2f; // We leave our source at a sensible default volume.
				source.clip = clip;
				source.PlayDelayed(currentModel.soundDelay);
		}
	}

	/// <summary>
	/// Emits the hat particles.
	/// </summary>
	/// <param name="state">If set to <c>true</c> state.</param>
	private void EmitHatParticles(bool state)
	{
		if(currentModel != null)
		{
			for(int i = 0; i < currentModel.particleEffect.Length; i++)
			{
				if(state)
				{
					// Clears old particles so each start shows a fresh burst.
					currentModel.particleEffect[i].Clear();
					currentModel.particleEffect[i].enableEmission = true;
					currentModel.particleEffect[i].Play();
				}
				else
				{
					currentModel.particleEffect[i].enableEmission = false;
				}
			}
		}
	}

	/// <summary>
	/// Chooses a random idle animation to play
	/// Play idle animation model[0] for the minimum required cycles & if random value is <= chance, play another animation model
	/// Resets cycle count once switching is finished
	/// </summary>
	private void IdleRandomise()
	{

		// Example: minimumCyclesRequired 3 and animationChance 25 means at least three main idle
		// cycles, then a 25% chance per cycle of an alternate idle.
		if(idleCycles >= minimumCyclesRequired)
		{
			if(Random.value <= animationChance/100)
			{
				PlayIdleAnimation(GetRandomIndex(1));
			}
			else
			{
				PlayIdleAnimation(0);
			}
		}
		else
		{
			PlayIdleAnimation(0);
		}

		// Counted after the choice, so the alternate idle's completion also adds one before it is
		// reset.
		idleCycles++;
	}

	/// <summary>
	/// Prepares our hat model, set via index for simplicity
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	private void SetModel(int index, bool loop)
	{

		currentModel = GetAnimationModel(index);

		if(currentModel == null)
		{
			// Logged and reported as a game error, then nothing is played.
			Debug.LogError(("HatComponent:" + name + " - SetModel currentModel = null"));
			AnalyticsHandler.Instance.DeltaApplicationEvent(("HatComponent:" + name + " - SetModel currentModel = null"), "gameError");
			return;
		}

		if(spineAnimation == null)
		{
			Debug.LogError(("HatComponent:" + name + " - SetModel spineAnimation = null"));
			AnalyticsHandler.Instance.DeltaApplicationEvent(("HatComponent:" + name + " - SetModel spineAnimation = null"), "gameError");
			return;
		}

		spineAnimation.AnimationState.SetAnimation(0, currentModel.animationState, loop);
	}

	/// <summary>
	/// Retrieves a specific model based on its index
	/// </summary>
	/// <returns>The animation model.</returns>
	/// <param name="index">Index.</param>
	private HatAnimationModel GetAnimationModel(int index)
	{
		// An out-of-range index falls back to the main idle instead of throwing.
		if (index > -1 && index < animationModels.Count)
		{
		    return animationModels[index];
		}

		Debug.LogWarning("WARNING: Animation Model not found, returning Idle Animation Model");
		return animationModels[0];
	}

	/// <summary>
	/// Grabs a random index from our model list save from that of the typical idle animation
	/// Our alternate idle (point0) should come first in our animation model list, therefore, we are able 
	/// to switch to its index straight away if we skip our main idle
	/// </summary>
	/// <returns>The random index.</returns>
	private int GetRandomIndex(int ignore)
	{

		// Example with five models and ignore 1: candidates are 0, 2, 3, 4.
		List<int> indexes = new List<int>();

		// Create a list of all indexes based on our current model counter
		for(int i = 0; i < animationModels.Count; i++)
		{
		    indexes.Add(i);
		}

		// Remove the index that we want to ignore
		indexes.Remove(ignore);

		// Grab a random item, which would be our animation model
		int randomIndex = indexes[UnityEngine.Random.Range(0, indexes.Count)];
		
		// If the random value we recieve back is point 0 again, we skip it. 
		if(randomIndex == 1)
		{
			// Changing 1 to 2 assumes index 2 exists, which holds when hasMultipleIdleStates is
			// true.
			randomIndex = 2;
		}
		
		return randomIndex;
	}
	
}
