/*
 * Plain field bag grouping a command's method name, JSON data, id, attempt count, timing, debug
 * flag and error message.
 */
using UnityEngine;
using com.norvira.gop_tt.communications.api;

public class CMDDataHolder {
	public string method;
	
	public JSONObject data;
	

	public int cmdId;

	public int requestAttempt;

	public double time;
	public int timeOutSeconds;
	public bool testDebug;
	public string errorMsg;

}
