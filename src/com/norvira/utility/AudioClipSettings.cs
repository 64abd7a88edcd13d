/*
 * Holds a list of audio clips and returns one at random per call, or null when the list is null or
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace com.norvira.utility
{
    public class AudioClipSettings : MonoBehaviour
    {
        public List<AudioClip> clipCollection;
        public float delay;
        
        public AudioClip GetAudioClip()
        {
            if (clipCollection == null || clipCollection.Count == 0)
            {
                return null;
            }

            // The int overload of Random.Range excludes the maximum, so any index from 0 to
            // Count-1 can be picked.
            return clipCollection[Random.Range(0, clipCollection.Count)];
        }
    }
}
