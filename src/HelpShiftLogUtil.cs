/*
 * Forwards a tagged message to the Helpshift debug log.
 */
using UnityEngine;
using Helpshift;

public class HelpShiftLogUtil : MonoBehaviour
{
	public static void Log(string tag, string msg)
    {
       	HelpshiftLog.d(tag, msg);
    }
}
