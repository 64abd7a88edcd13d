/*
 * Logs to HelpShiftLogUtil, prefixing each tag with the current local time.
 */
using UnityEngine;
using System;

public class DebugLogger : Singleton<DebugLogger>
{
	public void HelpshiftLog(string tag, string msg)
	{
		HelpShiftLogUtil.Log(DateTime.Now.ToString() + " " + tag, msg);
	}
}
