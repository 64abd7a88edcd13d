/*
 * Creates and caches one PokerPositions layout per table hierarchy. The cache key is the instance
 * ID of the parent's root transform. init builds a holder GameObject under the given parent, adds
 * a PokerPositions component and passes it a newly instantiated layout prefab. Later calls with
 * the same root return the cached component. RemovePokerPositions and GetPokerPosition must be
 * given that same root instance ID, not the _viewId argument.
 */
using UnityEngine;
using System.Collections.Generic;

public class PokerPositionManager : Singleton<PokerPositionManager>
{
    private Dictionary<int, PokerPositions> pokerPositions = new Dictionary<int, PokerPositions>();

    public PokerPositionManager()
    {

    }

    public PokerPositions init(int _numPlayers, Transform _parent, float _scale, int _viewId)
    {
        // A cached entry is returned whatever the other arguments are, so a repeat call with a
        // different player count or scale gets the first layout unchanged.
        if (pokerPositions.ContainsKey(_parent.transform.root.GetInstanceID()))
        {
            return pokerPositions[_parent.transform.root.GetInstanceID()];
        }
        Transform mPrefab = GameObject.Instantiate(Resources.Load<Transform>("pokerroom/managers/PokerPositions")) as Transform;
        GameObject go = new GameObject("PokerPositions viewId:" + _parent.transform.root.GetInstanceID());
        go.transform.parent = _parent;
        go.transform.localPosition = Vector3.zero;

        PokerPositions PP = go.AddComponent<PokerPositions>();
        PP.init(_numPlayers, _parent, _scale, _viewId, mPrefab);
        pokerPositions[_parent.transform.root.GetInstanceID()] = PP;
        return PP;
    }

    public void RemovePokerPositions(int _instanceId)
    {
        if (pokerPositions.ContainsKey(_instanceId))
        {
            PokerPositions PP = pokerPositions[_instanceId];
            pokerPositions.Remove(_instanceId);
            PP.Destroy();
        }
    }

    public PokerPositions GetPokerPosition(int _instanceId)
    {
        if (pokerPositions.ContainsKey(_instanceId))
            return pokerPositions[_instanceId];
        
        // A missing key returns null after logging, so callers must check the result.
        Debug.LogError("Trying to fetch poker position view by id:"+_instanceId);
        return null;
    }
}
