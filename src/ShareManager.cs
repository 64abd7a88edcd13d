/*
 * Shares text through an Android ACTION_SEND intent. Share stores the title, subject and message
 * in fields and always calls shareAndroid. shareAndroid builds a text/plain intent carrying them
 * as EXTRA_SUBJECT, EXTRA_TITLE and EXTRA_TEXT, then starts it from Unity's current activity.
 */
using UnityEngine;
using System.Security.Cryptography;

public class ShareManager : Singleton<ShareManager> 
{
	string mHeader = string.Empty;
	string mSubject = string.Empty;
	string mMessage = string.Empty;

	/// <summary>
	/// The arguments are stored in fields because shareAndroid takes no parameters and reads them
	/// from there. They stay set until the next call.
	/// </summary>
	public void Share(string _title, string _subject, string _message)
	{
		mHeader = _title;
		mSubject = _subject;
		mMessage = _message;
		shareAndroid();
	}

	void shareIOS()
	{

	}

	void shareAndroid()
	{
		// Class: android.content.Intent
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		// Instance: android.content.Intent
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		// invokes method: android.content.Intent.setAction(android.content.Intent.ACTION_SEND)
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		// invokes method: android.content.Intent.setType("text/plain")
		intentObject.Call<AndroidJavaObject>("setType", "text/plain");
		//subject
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), mSubject);
		//title/header
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), mHeader);
		//text/description
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), mMessage);

		// UnityPlayer.currentActivity supplies the running Activity that launches the intent.
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intentObject);
	}

}
