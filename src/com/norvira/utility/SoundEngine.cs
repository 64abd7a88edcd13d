using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace com.norvira.utility
{
	/// <summary>
	/// Keeps three pools of audio objects (SFX, music, ambient), keyed by resource file name. The
	/// mute and vibration settings persist in PlayerPrefs.
	/// </summary>
	public class SoundEngine : Singleton<SoundEngine>
	{
		/// <summary>
		/// loaded resources from resource folder
		/// </summary>
		private Dictionary<string, Transform> resourcesLoaded = new Dictionary<string, Transform>();

		/// <summary>
		/// All available sfx audio objects present in game
		/// if the sound is already loaded then it wont be loaded
		/// again
		/// </summary>
		private List<Transform> audioObjects = new List<Transform>();

		/// <summary>
		/// All available ambient audio objects present in game
		/// if the sound is already loaded then it wont be loaded
		/// again
		/// </summary>
		private List<Transform> ambientObjects = new List<Transform>();

		/// <summary>
		/// All available music audio objects present in game
		/// if the sound is already loaded then it wont be loaded
		/// again
		/// </summary>
		private List<Transform> musicObjects = new List<Transform>();

		private static bool created = false;

		private bool muteAll = false;

		public void LoadAudioResources (string[] resources)
		{
			loadAudioResources (resources);
		}

		public void PlayAudioFromResource (string name, float volume = 1f, float delay = 0f)
		{
			playAudioFromResource (name, volume, delay);
		}

		public void PlayMusicFromResource (string name, float volume = 1f, float delay = 0f)
		{
			playMusicFromResource (name, volume, delay);
		}

		public void PlayAmbientFromResource (string name, float volume = 1f, float delay = 0f)
		{
			playAmbientFromResource (name, volume, delay);
		}

		public void StopMusic (string name)
		{
			stopMusic (name);
		}

		public void StopAudio (string name)
		{
			stopAudio (name);
		}

		public void StopAmbient (string name)
		{
			stopAmbient (name);
		}

		public void StopAllAmbient ()
		{
			stopAllAmbient ();
		}

		public void SetVolume (string name, float volume, bool ease = false)
		{
			setVolume (name, volume, ease);
		}

		private bool mMuteAudio = false;

		public bool MuteAudio {
			get { return mMuteAudio; }
			set {
				mMuteAudio = value;
				// Master mute works through AudioListener.volume, so it leaves the per-source mute
				// flags of all three pools untouched.
				SetVolumeForAllSound ();
			}
		}

		private bool mMuteSFX = false;

		public bool MuteSFX {
			get { return mMuteSFX; }
			set {
				mMuteSFX = value;
				// Ambient sounds share the SFX mute flag. No setting of their own exists.
				SetVolumeForAllSFX ();
				SetVolumeForAllAmbient ();
			}
		}

		private bool mMuteMusic = false;

		public bool MuteMusic {
			get { return mMuteMusic; }
			set {
				mMuteMusic = value;
				SetVolumeForAllMusic ();
			}
		}

		private bool vibrate = false;

		public bool Vibrate {
			get { return vibrate; }
			set { vibrate = value; }
		}

		private void SetVolumeForAllMusic ()
		{
			for (int i = 0; i < musicObjects.Count; i++) {
				musicObjects [i].GetComponent<AudioSource> ().mute = mMuteMusic;
			}
		}

		private void SetVolumeForAllSFX ()
		{
			for (int i = 0; i < audioObjects.Count; i++) {
				audioObjects [i].GetComponent<AudioSource> ().mute = mMuteSFX;
			}
			// This makes NGUI's own UI sounds follow the SFX mute too.
			NGUITools.soundVolume = mMuteSFX ? 0 : 1;
		}

		private void SetVolumeForAllAmbient ()
		{
			for (int i = 0; i < ambientObjects.Count; i++) {
				ambientObjects [i].GetComponent<AudioSource> ().mute = mMuteSFX;
			}
		}

		private void SetVolumeForAllSound ()
		{
			AudioListener.volume = mMuteAudio ? 0 : 1;
		}

		private void Awake ()
		{
			// With no saved settings, sound and music start on and vibration on. The properties
			// are set rather than the fields, so the mute side effects run.
			if (PlayerPrefs.HasKey ("SettingsSet")) {
				MuteSFX = PlayerPrefs.GetInt ("MuteSound") == 1 ? true : false;
				MuteMusic = PlayerPrefs.GetInt ("MuteMusic") == 1 ? true : false;
				Vibrate = PlayerPrefs.GetInt ("Vibrate") == 1 ? true : false;
			} else {
				MuteSFX = false;
				MuteMusic = false;
				Vibrate = true;
			}
		}

		public void SendAnalyticsEvent ()
		{
			// Analytics gets enabled state, so a mute flag of true is sent as "OFF".
			Singleton<AnalyticsHandler>.Instance.DeltaOptionsEvent (MuteMusic ? "OFF" : "ON", MuteSFX ? "OFF" : "ON");
		}

		public void SaveSoundData ()
		{
			// This marker tells Awake to read the stored values on the next launch instead of the
			// defaults.
			PlayerPrefs.SetInt ("SettingsSet", 1);
			int muteSfx = MuteSFX ? 1 : 0;
			int muteMusic = MuteMusic ? 1 : 0;
			int vibrate = Vibrate ? 1 : 0;
			PlayerPrefs.SetInt ("MuteSound", muteSfx);
			PlayerPrefs.SetInt ("MuteMusic", muteMusic);
			PlayerPrefs.SetInt ("Vibrate", vibrate);
		}

		#region Load Audio Resources

		/// <summary>
		/// resources passed as string array are loaded into memory
		/// </summary>
		protected void loadAudioResources (string[] resources)
		{
			for (int i = 0; i < resources.Length; i++) {
				string resource = resources [i];

				// The key is the last path segment, e.g. "Sounds/Music/theme" becomes "theme".
				// Play calls use this key, and a second resource with the same file name in
				// another folder is skipped.
				string[] splitString = resource.Split (new char[] { '/' });
				string key = splitString [splitString.Length - 1];

				if (resourcesLoaded.ContainsKey (key))
					continue;

				// A path that fails to load is still stored as null. Later play calls then find
				// the key and return silently.
				Transform audioObject = Resources.Load<Transform> (resource);
				resourcesLoaded [key] = audioObject;
			}
		}

		#endregion

		#region Music Play

		/// <summary>
		/// Returns the first pooled object with this name. With includePlayingSound false, busy
		/// objects are skipped and the caller builds a new one.
		/// </summary>
		Transform GetMusicObjectFromPool (string name, bool includePlayingSound = false)
		{
			for (int i = 0; i < musicObjects.Count; i++) {
				Transform child = musicObjects [i];
				if (child.name == name) {
					if (includePlayingSound || !child.GetComponent<AudioSource> ().isPlaying) {
						return child;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// plays music from resource
		/// </summary>
		protected void playMusicFromResource (string name, float volume, float delay)
		{
			//check if sound is loaded in to memory
			if (!resourcesLoaded.ContainsKey (name)) {
				Debug.LogWarning ("<color=magenta>### WARNING!: " + name + " music can not be played : Reason: Not loaded in to memory #### </color>");
				return;
			}
			// Music reuses even a playing object, so each name has at most one instance.
			Transform obj = GetMusicObjectFromPool (name, true);
			if (obj == null) {

				//if not do not proceed
				if (resourcesLoaded [name] == null)
					return;

				//if loaded instantiate a audiclip object 
				obj = (Transform)Instantiate (resourcesLoaded [name]);
				//name the object according to the recource loaded
				obj.name = name;
				//add it object pool
				musicObjects.Add (obj);
			}
			// Volume is set before the playing check, so calling again during a track only changes
			// its volume.
			obj.GetComponent<AudioSource> ().volume = volume;
			if(obj.GetComponent<AudioSource> ().isPlaying)
				return;
			//update its parent
			obj.transform.parent = transform;
			//set its clip
			obj.GetComponent<AudioSource> ().clip = obj.GetComponent<AudioClipSettings> ().GetAudioClip ();
			obj.GetComponent<AudioSource> ().mute = mMuteMusic;
			//delay whenever required
			obj.GetComponent<AudioSource> ().PlayDelayed (delay);
		}

		#endregion

		#region Stop Audios
		protected void stopMusic (string name)
		{
			// Find music from pool of music objects
			Transform obj = GetMusicObjectFromPool (name, true);
			if (obj == null) {
				Debug.LogError ("<color=magenta>### WARNING!: " + name + " sound can not be stopped : Reason: Not loaded in to memory #### </color>");
				return;
			}
			obj.GetComponent<AudioSource> ().clip = obj.GetComponent<AudioClipSettings> ().GetAudioClip ();
			obj.GetComponent<AudioSource> ().Stop ();
		}
		#endregion

		#region Audio Play
		/// <summary>
		/// gets a object from pool if the required audio object is already created. if not found return null
		/// </summary>
		Transform GetAudioObjectFromPool (string name, bool includePlayingSound = false)
		{
			for (int i = 0; i < audioObjects.Count; i++) {
				Transform child = audioObjects [i];
				if (child.name == name) {
					if (includePlayingSound || !child.GetComponent<AudioSource> ().isPlaying) {
						return child;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// plays audio from resource
		/// </summary>
		protected void playAudioFromResource (string name, float volume, float delay)
		{
			//check if sound is loaded in to memory
			if (!resourcesLoaded.ContainsKey (name)) {
				Debug.LogWarning ("<color=magenta>### WARNING!: " + name + " sound can not be played : Reason: Not loaded in to memory #### </color>");
				return;
			}

			// SFX skips busy objects, so overlapping plays of one sound each get their own
			// instance. The pool grows to the peak number of copies playing at once.
			Transform obj = GetAudioObjectFromPool (name, false);
			if (obj == null) {

				//if not do not proceed
				if (resourcesLoaded [name] == null)
					return;

				//if loaded instantiate a audiclip object 
				obj = (Transform)Instantiate (resourcesLoaded [name]);
				//name the object according to the recource loaded
				obj.name = name;
				//add it object pool
				audioObjects.Add (obj);
			}
			//update its parent
			obj.transform.parent = transform;
			//set its clip
			obj.GetComponent<AudioSource> ().clip = obj.GetComponent<AudioClipSettings> ().GetAudioClip ();
			obj.GetComponent<AudioSource> ().volume = volume;
			obj.GetComponent<AudioSource> ().mute = mMuteSFX;
			//delay whenever required
			obj.GetComponent<AudioSource> ().PlayDelayed (delay);
		}
		#endregion

		#region Stop Audios
		protected void stopAudio (string name)
		{
			// Find sfx from pool of audio objects
			Transform obj = GetAudioObjectFromPool (name, true);
			// Only the SFX and music pools are searched. Ambient sounds need StopAmbient.
			if (obj == null)
				obj = GetMusicObjectFromPool (name, true);

			if (obj == null) {
				Debug.LogError ("<color=magenta>### WARNING!: " + name + " sound can not be stopped : Reason: Not loaded in to memory #### </color>");
				return;
			}
			obj.GetComponent<AudioSource> ().clip = obj.GetComponent<AudioClipSettings> ().GetAudioClip ();
			obj.GetComponent<AudioSource> ().Stop ();
		}
		#endregion

		#region Ambient Play
		/// <summary>
		/// gets a object from pool if the required ambient object is already created. if not found return null
		/// </summary>
		Transform GetAmbientObjectFromPool (string name, bool includePlayingSound = false)
		{
			for (int i = 0; i < ambientObjects.Count; i++) {
				Transform child = ambientObjects [i];
				if (child.name == name) {
					if (includePlayingSound || !child.GetComponent<AudioSource> ().isPlaying) {
						return child;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// plays ambient from resource
		/// </summary>
		protected void playAmbientFromResource (string name, float volume, float delay)
		{
			//check if sound is loaded in to memory
			if (!resourcesLoaded.ContainsKey (name)) {
				Debug.LogWarning ("<color=magenta>### WARNING!: " + name + " sound can not be played : Reason: Not loaded in to memory #### </color>");
				return;
			}

			// Ambient reuses a playing object, so calling again restarts that one instance.
			Transform obj = GetAmbientObjectFromPool (name, true);
			if (obj == null) {

				//if not do not proceed
				if (resourcesLoaded [name] == null)
					return;

				//if loaded instantiate a audiclip object 
				obj = (Transform)Instantiate (resourcesLoaded [name]);
				//name the object according to the recource loaded
				obj.name = name;
				//add it object pool
				ambientObjects.Add (obj);
			}
			//update its parent
			obj.transform.parent = transform;
			//set its clip
			obj.GetComponent<AudioSource> ().clip = obj.GetComponent<AudioClipSettings> ().GetAudioClip ();
			obj.GetComponent<AudioSource> ().volume = volume;
			obj.GetComponent<AudioSource> ().mute = mMuteSFX;
			//delay whenever required
			obj.GetComponent<AudioSource> ().PlayDelayed (delay);
		}
		#endregion

		#region Stop Ambients
		protected void stopAmbient (string name)
		{
			// Find ambient from pool of ambient objects
			Transform obj = GetAmbientObjectFromPool (name, true);

			if (obj == null) {
				Debug.LogError ("<color=magenta>### WARNING!: " + name + " sound can not be stopped : Reason: Not loaded in to memory #### </color>");
				return;
			}
			obj.GetComponent<AudioSource> ().clip = obj.GetComponent<AudioClipSettings> ().GetAudioClip ();
			obj.GetComponent<AudioSource> ().Stop ();
		}

		/// <summary>
		/// stops all available ambients
		/// </summary>
		protected void stopAllAmbient ()
		{
			// Objects stay in the pool for reuse after stopping.
			for (int i = 0; i < ambientObjects.Count; i++)
				ambientObjects [i].GetComponent<AudioSource> ().Stop ();
		}
		#endregion

		void setVolume (string name, float volume, bool ease)
		{
			// Only the SFX and music pools are searched, never the ambient pool.
			Transform obj = GetAudioObjectFromPool (name, true);
			if (obj == null)
				obj = GetMusicObjectFromPool (name, true);
			if (obj == null) {
				Debug.Log ("<color=magenta>### WARNING! SetVolume => GIVEN AUDIO OBJECT IS NULL !!!! #### </color>");
				return;
			}
			StartCoroutine (setVolumeEase (obj, volume, ease));
		}

		IEnumerator setVolumeEase (Transform obj, float volume, bool ease)
		{
			if (ease) {
				float currentVolume = obj.GetComponent<AudioSource> ().volume;
				bool goUp = currentVolume < volume;
				if (goUp) {
					// The volume moves 0.025 per frame, so 0 to 1 takes 40 frames, about 0.67 s at
					// 60 fps. The loop stops only after passing the target, so the result can
					// overshoot by up to one step: 0.5 toward 0.51 ends at 0.525.
					while (currentVolume < volume) {
						currentVolume += 0.025f;
						obj.GetComponent<AudioSource> ().volume = currentVolume;
						yield return null;
					}
				} else {
					while (currentVolume > volume) {
						currentVolume -= 0.025f;
						obj.GetComponent<AudioSource> ().volume = currentVolume;
						yield return null;
					}
				}
			} else {
				obj.GetComponent<AudioSource> ().volume = volume;
			}
		}
	}
}
