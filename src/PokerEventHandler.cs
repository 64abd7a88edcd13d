/*
 * Keeps a singleton registry of PokerEvents objects keyed by instance id, plus a map from view id
 * to instance id, so callers can reach the events by either key. AddPokerEvents fills both maps,
 * and RemovePokerEvents clears both starting from the view id. Lookups for missing keys return
 * null and log an error.
 */
using UnityEngine;
using System.Collections.Generic;

public class PokerEventHandler : Singleton<PokerEventHandler>
{
	private Dictionary<int, PokerEvents> mPokerEventsDict = new Dictionary<int, PokerEvents>();
	private Dictionary<int, int> mViewInstancedRefDict = new Dictionary<int, int>();
	
	public void AddPokerEvents(int _instanceId, int _viewId)
	{
		if (!mPokerEventsDict.ContainsKey(_instanceId))
		{
			mPokerEventsDict.Add(_instanceId, new PokerEvents());
		}
		
		// A view id already present keeps its first instance id, so re-adding it with another
		// instance creates events that this view id cannot reach.
		if (!mViewInstancedRefDict.ContainsKey(_viewId))
		{
			mViewInstancedRefDict.Add(_viewId, _instanceId);
		}
	}
	
	public void RemovePokerEvents(int _viewId)
	{
		if (mViewInstancedRefDict.ContainsKey(_viewId))
		{
			int __instanceId = mViewInstancedRefDict[_viewId];
			
			mViewInstancedRefDict.Remove(_viewId);
			mPokerEventsDict[__instanceId] = null;
			mPokerEventsDict.Remove(__instanceId);
		}
	}
	
	public PokerEvents GetPokerEvents(int _instanceId)
	{
		if (mPokerEventsDict.ContainsKey(_instanceId))
		{
			return mPokerEventsDict[_instanceId];
		}
		else
		{
			// The error is logged only in debug builds.
			if (Debug.isDebugBuild)
			{
				Debug.LogError("There is no PokerEventHandler with the instanceId " + _instanceId);
			}
		}
		
		return null;
	}
	
	public PokerEvents GetPokerEventsWithViewId(int _viewId)
	{
		int __instanceId = 0;
		
		if (mViewInstancedRefDict.ContainsKey(_viewId))
		{
			__instanceId = mViewInstancedRefDict[_viewId];
			
			if (mPokerEventsDict.ContainsKey(__instanceId))
			{
				return mPokerEventsDict[__instanceId];
			}
		}
		
		// Unlike GetPokerEvents, this logs in every build.
		Debug.LogError("There is no PokerEventHandler with the viewId " + _viewId);
		return null;
	}
}
