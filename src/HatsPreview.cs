/*
 * Fills every child of table with a hat texture, cycling through the list, at the texture's native
 * size scaled to 0.2. For example, 3 textures and 5 children give textures 0, 1, 2, 0, 1. An empty
 * list leaves the children unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class HatsPreview : MonoBehaviour
{
	public Transform table;

	void Awake()
	{
	
	}

	public void Init(List<Texture> hatTextures)
	{
		int hatIndex = 0;
		if(hatTextures.Count == 0)
		{
			return;
		}
		for(int i = 0; i < table.childCount; ++i)
		{
			if(hatIndex >= hatTextures.Count)
			{
				hatIndex = 0;
			}

			UITexture tex = table.GetChild(i).GetComponent<UITexture>();
			tex.mainTexture = hatTextures[hatIndex];
			tex.width = hatTextures[hatIndex].width;
			tex.height = hatTextures[hatIndex].height;
			tex.transform.localScale = new Vector3(0.2f, 0.2f, 1);

			hatIndex++;
		}
	}
}
