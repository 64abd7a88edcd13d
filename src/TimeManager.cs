/*
 * Keeps two millisecond clocks that are set from outside and advanced each frame by real elapsed
 * time; getUnixTime returns the first as is, and getUnixTimeSeconds divides it by 1000.
 */
using UnityEngine;

public class TimeManager : Singleton<TimeManager> {
	public double _serverTime 	= 0f;
	public double _sfServerTime = 0f;
	void Awake(){
		Singleton<ApplicationManager>.Instance.OnApplicationResumedAfterSecondsAction += OnApplicationResumedAfterSecondsAction;
	}

	public double serverTime{
		get{return _serverTime;}
		set{_serverTime = value;}
	}

	public double sfServerTime{
		get{return _sfServerTime;}
		set{_sfServerTime = value;}
	}
	void OnApplicationResumedAfterSecondsAction (double seconds)
	{

	}

	void Update(){
		// Unscaled delta keeps the clocks running when Time.timeScale is paused or slowed;
		// multiplying by 1000 turns seconds into milliseconds.
		serverTime += Time.unscaledDeltaTime*1000;
		sfServerTime += Time.unscaledDeltaTime*1000;
	}

	public double getUnixTime(){
		return serverTime ;		
	}

	public double getUnixTimeSeconds(){
		return (serverTime )/1000;
	}
	void OnDestroy(){
		if(Singleton<ApplicationManager>.HasInstance()){
			Singleton<ApplicationManager>.Instance.OnApplicationResumedAfterSecondsAction -= OnApplicationResumedAfterSecondsAction;
		}
	}
}
