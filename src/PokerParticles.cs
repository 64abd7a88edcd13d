/*
 * Shows a fire particle effect above a player's info box and keeps a pool of particle systems for
 * reuse. Awake creates one instance from the OnFireParticles prefab up front. ShowOnFire gives a
 * seat index the first pooled system that is not playing, or instantiates a new one when none is
 * free, and records the pairing in a dictionary keyed by that index. HideOnFire stops, clears and
 * unmaps a seat's system, which leaves it in the pool.
 */
using System.Collections.Generic;

public class PokerParticles : UnityEngine.MonoBehaviour
{
    public UnityEngine.ParticleSystem OnFireParticles;

    /// <summary>
    /// Every instance created so far; nothing is removed, so the pool only grows.
    /// </summary>
    private List<UnityEngine.ParticleSystem> mOnFireParticldes = new List<UnityEngine.ParticleSystem>();
    /// <summary>
    /// Maps a seat index to the system currently shown for it.
    /// </summary>
    private Dictionary<int, UnityEngine.ParticleSystem> mOnFireDict = new Dictionary<int, UnityEngine.ParticleSystem>();

	private void Awake()
	{
        UnityEngine.ParticleSystem particles = (UnityEngine.ParticleSystem)UnityEngine.Object.Instantiate(OnFireParticles);
        particles.transform.name = "Particles - Fire";
        particles.transform.parent = transform;
        particles.transform.localScale = UnityEngine.Vector3.one;
        mOnFireParticldes.Add(particles);
	}

    public void ShowOnFire(int _index)
    {
        // Clearing any entry for this index first stops Dictionary.Add below from throwing on a
        // repeated index, and it frees that seat's old system for reuse.
        HideOnFire(_index);

        bool found = false;
        for (int i = 0; i < mOnFireParticldes.Count; ++i)
        {
            if (!mOnFireParticldes[i].isPlaying)
            {
                UnityEngine.Vector3 position = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetInfoBoxPosition(_index);
                // Placed 0.2 units above the info box position for this seat on this table's root.
                mOnFireParticldes[i].transform.position = new UnityEngine.Vector3(position.x, position.y + 0.2f, position.z);
                mOnFireParticldes[i].transform.name = "Particles - Fire : " + _index;
                mOnFireParticldes[i].Play();
                mOnFireDict.Add(_index, mOnFireParticldes[i]);
                found = true;
                break;
            }
        }

        if (!found)
        {
            UnityEngine.ParticleSystem particles = (UnityEngine.ParticleSystem)UnityEngine.Object.Instantiate(OnFireParticles);
            particles.transform.name = "Particles - Fire : " + _index;
            particles.transform.parent = transform;
            particles.transform.localScale = UnityEngine.Vector3.one;
            UnityEngine.Vector3 position = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetInfoBoxPosition(_index);
            particles.transform.position = new UnityEngine.Vector3(position.x, position.y + 0.2f, position.z);
            particles.Play();
            mOnFireParticldes.Add(particles);
            mOnFireDict.Add(_index, particles);
        }
    }

    public void HideOnFire(int _index)
    {
        if (mOnFireDict.ContainsKey(_index))
        {
            mOnFireDict[_index].Stop();
            mOnFireDict[_index].Clear();
            mOnFireDict.Remove(_index);
        }
    }

    public void HideAllAnimations(int _index)
    {
        HideOnFire(_index);
    }
}
