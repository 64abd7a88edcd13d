using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using BestHTTP;

public class ExternalImageLoader : Singleton<ExternalImageLoader>
{
	public delegate void LoadImage(Texture tex);
	public Dictionary<string, Texture2D> textureLib = new Dictionary<string, Texture2D>();
	
	public void LoadImageFromWWWOrCache(string url, LoadImage onComplete, string saveName = "", bool noCache = false)
	{
		StartCoroutine(LoadImageFromWWWOrCacheEnum(url, onComplete, saveName, noCache));
	}
	
	public void DisposeImage(string url)
	{
		string justFilename = System.IO.Path.GetFileName(url);
		if (textureLib.ContainsKey(justFilename))
		{
			var tex = textureLib[justFilename];
		}
	}

	IEnumerator LoadImageFromWWWOrCacheEnum(string url, LoadImage onComplete, string saveName, bool noCache)
	{
		// The cache key and local file name come from saveName, or from the last path segment of
		// the URL when saveName is empty, so a URL ending in /a/pic.png is stored as pic.png.
		string justFilename = saveName;
		if (justFilename == string.Empty)
		{
			justFilename = System.IO.Path.GetFileName(url);
		}
		string localName = Application.persistentDataPath + "/" + justFilename;
		if (textureLib.ContainsKey(justFilename))
		{
			onComplete(textureLib[justFilename]);
			yield break;
		}
		// The 16x16 size is only a starting value; LoadImage resizes the texture to the decoded
		// image.
		Texture2D texture = new Texture2D(16, 16, TextureFormat.DXT5, false);
		bool exists = System.IO.File.Exists(localName);
		
		// noCache forces a download even when the file is on disk, and the download branch then
		// also skips writing the file.
		if (noCache)
		{
			exists = false;
		}
		
		if (exists)
		{
			//local image file
			string urlPath = "file://";
				HTTPRequest ccc = new HTTPRequest(new System.Uri(urlPath + localName));
				ccc.UseAlternateSSL = false;
				ccc.DisableCache = true;
				ccc.Send();
				yield return ccc;
			if (ccc.State != HTTPRequestStates.Finished)
				{
				if (onComplete != null) { onComplete(null); }
					yield break;
				}
				
				texture.LoadImage(ccc.Response.Data);
				if (onComplete != null) { onComplete(texture); }
			ccc.Dispose();
			ccc = null;
		}
		else
		{
			HTTPRequest www = new HTTPRequest(new System.Uri(url));
			www.UseAlternateSSL = false;
			www.DisableCache = true;
			www.Send();
			yield return www;
			if (www.State != HTTPRequestStates.Finished)
			{
				if (onComplete != null) { onComplete(null); }
				yield break;
			}

			texture.LoadImage(www.Response.Data);
				if (onComplete != null) { onComplete(texture); }
			
				if (!noCache)
				{
					File.WriteAllBytes(localName, www.Response.Data);
				}
			www.Dispose();
			www = null;
		}
	}
}
