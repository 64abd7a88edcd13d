/*
 * Holds the list of big win events and answers per-event questions by event id or saloon id. Data
 * enters in two ways. InitBigWinData appends events found inside a region, area and location
 * structure. OnBigWinListReceived replaces the whole list with a server response. Both raise
 * OnBigWinDataUpdated. After Init is called, LateUpdate requests the list again once 600 seconds
 * of server time have passed since the last request or response. All event times are compared in
 * server seconds.
 */
using System;
using System.Collections.Generic;

public class BigWinEventController : Singleton<BigWinEventController>
{
	/// <summary>
	/// Server seconds of the last request or response; the polling interval counts from this value.
	/// </summary>
	private double _lastRequestTime;
	private int _updateCount;
	private List<BigWinEventData> _bigWinDataList;

	public Action<int> OnPlayBigWinTournament;
	public Action OnBigWinDataUpdated;
	private bool mInited;
	private float _updateInterval = 600;

	void Awake()
	{
		_bigWinDataList = new List<BigWinEventData>();
		_lastRequestTime = GetServerTimeSeconds();
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.bigWinService.OnBigWinListReceived += OnBigWinListReceived;
	}

	public void LateUpdate()
	{
		_updateCount++;
		// Before Init no requests are sent, but responses are still accepted through the
		// subscription made in Awake.
		if(!mInited)
		{
			return;
		}

		double currentTime = GetServerTimeSeconds();
		if (currentTime> _lastRequestTime + _updateInterval)
		{
			UpdateBigWinData(currentTime);
		}
	}

	public void Init()
	{
		mInited = true;
	}

	public void UpdateBigWinData(double unixTimeNow)
	{
		// Set before the request is sent, so LateUpdate does not send another one every frame
		// while waiting for the reply.
		_lastRequestTime = unixTimeNow;
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.bigWinService.GetBigwinEventList();
	}

	public void OnBigWinListReceived(JSONObject jsonObject)
	{
		// A response without bigwinEventList is ignored, and the current list is kept.
		if(!jsonObject.HasField("bigwinEventList"))
		{
			return;
		}
		_lastRequestTime = GetServerTimeSeconds();
		// Previous events are discarded; afterwards the list holds only the events in this
		// response.
		_bigWinDataList = new List<BigWinEventData>();

		List<JSONObject> bigWinEvents = jsonObject["bigwinEventList"].list;

		for (int i = 0; i < bigWinEvents.Count; i++)
		{
			AddBigWinData(bigWinEvents[i]);
		}
		if (OnBigWinDataUpdated!=null)
		{
			OnBigWinDataUpdated();
		}
	}

	/// <summary>
	/// Adds each non-null bigWinEvent found under regionList, areas and areaLocations, appending to
	/// the current list without clearing it.
	/// </summary>
	public void InitBigWinData(JSONObject jsonObject)
	{
		if(!jsonObject.HasField("regionList"))
		{
			return;
		}
		_lastRequestTime = GetServerTimeSeconds();
		List<JSONObject> regionList = jsonObject["regionList"].list;
		
		for (int i = 0; i < regionList.Count; i++)
		{
			List<JSONObject> areaList = regionList[i]["areas"].list;
			for (int j = 0; j < areaList.Count; j++)
			{
				List<JSONObject> areaLocationList = areaList[j]["areaLocations"].list;
				for (int k = 0; k < areaLocationList.Count; k++)
				{
					JSONObject areaLocation = areaLocationList[k];
					if(areaLocation.HasField("bigWinEvent") && !areaLocation["bigWinEvent"].IsNull)
					{
						AddBigWinData(areaLocation["bigWinEvent"]);
					}
				}
			}
		}
		if (OnBigWinDataUpdated != null)
		{
			OnBigWinDataUpdated();
		}
		_lastRequestTime = UnityEngine.Time.time;

	}
	
	private void AddBigWinData(JSONObject jsonObject)
	{
		_bigWinDataList.Add(new BigWinEventData(jsonObject));
	}
	
	/// <summary>
	/// Picks the unexpired event at this saloon with the earliest start, including events not yet
	/// started; -1 if none. Example: events start at 1000 and 2000, each lasting 500. At 1200 both
	/// are unexpired and the first is chosen. At 1600 the first ended at 1500, so the second is
	/// returned.
	/// </summary>
	public int GetBigWinId(int saloonId)
	{
		int bigWinId = -1;

		double unixTimeNow = GetServerTimeSeconds();

		float currentTimeToStart = float.MaxValue;
		for (int i = 0; i < _bigWinDataList.Count; i++)
		{
			if(_bigWinDataList[i].locationId == saloonId
				&& _bigWinDataList[i].startTime + _bigWinDataList[i].duration > unixTimeNow
				&& _bigWinDataList[i].startTime < currentTimeToStart)
			{
				currentTimeToStart = _bigWinDataList[i].startTime;
				bigWinId = _bigWinDataList[i].bigwinEventId;
			}
		}
		return bigWinId;
	}
	
	/// <summary>
	/// Each of these id lookups returns a fallback for an unknown id: 0 for the price, -1 for the
	/// saloon and hat tag.
	/// </summary>
	public int GetCooldownSkipPrice(int bigWinId)
	{
		BigWinEventData data = GetBigWinData(bigWinId);
		if(data != null)
		{
			return data.cooldownSkipPrice;
		}
		return 0;
	}
	
	public int GetSaloonId(int bigWinId)
	{
		BigWinEventData data = GetBigWinData(bigWinId);
		if(data != null)
		{
			return data.locationId;
		}
		return -1;
	}
	
	public int GetHatTagIdBySaloonId(int saloonId)
	{
		BigWinEventData data = GetBigWinData(GetBigWinId(saloonId));
		if (data != null)
		{
			return data.allowedHats;
		}
		return -1;
	}

	public int GetHatTagIdByBigWinId(int bigWinId)
	{
		BigWinEventData data = GetBigWinData(bigWinId);
		if (data != null)
		{
			return data.allowedHats;
		}
		return -1;
	}
	
	// Notifies subscribers to play the triggered big win tournament.
	public void PlayBigWinTournament(int bigWinId)
	{	
		if (OnPlayBigWinTournament!=null)
		{
			// Notify subscribers.
			OnPlayBigWinTournament (GetSaloonId(bigWinId));
		}
	}
	
	/// <summary>
	/// True only strictly between start and start plus duration, and false for an unknown id.
	/// </summary>
	public bool GetBigWinActive(int bigWinId)
	{
		BigWinEventData data = GetBigWinData(bigWinId);
		double unixTimeNow = GetServerTimeSeconds();
		
		if(data != null && data.startTime < unixTimeNow && unixTimeNow < (data.startTime + data.duration) )
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns start plus duration for the first event with this id, or 0 when the id is unknown or
	/// the list is empty.
	/// </summary>
	public double GetBigWinEndTime(int bigWinId)
	{
		double endTime = 0;
		if(_bigWinDataList.Count == 0)
		{
			return endTime;
		}
		for (int i = 0; i < _bigWinDataList.Count; i++)
		{
			if(_bigWinDataList[i].bigwinEventId == bigWinId)
			{
				endTime = _bigWinDataList[i].startTime + _bigWinDataList[i].duration;
				break;
			}
		}
		return endTime;
	}
	
	public double GetStartTime(int bigWinId)
	{
		BigWinEventData data = GetBigWinData(bigWinId);
		if(data != null)
		{
			return data.startTime;
		}
		return 0;
	}
	
	private BigWinEventData GetBigWinData(int bigWinId)
	{
		for (int i = 0; i < _bigWinDataList.Count; i++)
		{
			if(_bigWinDataList[i].bigwinEventId == bigWinId)
			{
				return _bigWinDataList[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Before the start, returns seconds until the start; after it, seconds until the end, which
	/// turns negative once the event is over. Returns -1 for an unknown id.
	/// </summary>
	public double GetBigWinTimeLeft(int bigWinId)
	{
		if(GetBigWinData(bigWinId) == null)
		{
			return -1;
		}
		
		double unixTimeNow = GetServerTimeSeconds();
		double timeLeft = -1;
		double startTime = GetStartTime(bigWinId);
		if(unixTimeNow < startTime)
		{
			timeLeft = startTime - unixTimeNow;
		}
		else
		{
			timeLeft = GetBigWinEndTime (bigWinId) - unixTimeNow;
		}
		
		return timeLeft;
	}
	
	public string GetBigWinDresscode(int bigWinId)
	{
		BigWinEventData data = GetBigWinData(bigWinId);
		if(data != null)
		{
			return data.dressCode;
		}
		// "N/A" is shown as the dress code for an unknown id.
		return "N/A";
	}

	// return current stack for bigwin
	public long GetBigWinCurrentStack(int _bigwinId)
	{
		for (int i = 0; i  < _bigWinDataList.Count; ++i)
		{
			if (_bigWinDataList[i].bigwinEventId == _bigwinId)
			{ 
				return _bigWinDataList[i].currentStack;
			}
		}
		return 0;
	}

	private double GetServerTimeSeconds()
	{
		// serverTime is in milliseconds; for example, 90500 becomes 90.5 seconds.
		return Singleton<TimeManager>.Instance.serverTime / 1000d; // in seconds
	}

	public override void OnDestroy()
	{
		// Guarded with HasInstance, so teardown works whichever singleton is destroyed first.
		if(Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.HasInstance())
		{
			Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.bigWinService.OnBigWinListReceived -= OnBigWinListReceived;
		}
		base.OnDestroy();
	}
}
