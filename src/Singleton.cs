using UnityEngine;

// The game's singleton base: Instance finds the live T in the scene, or creates a GameObject holding one on first use.
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (T)FindObjectOfType(typeof(T));
				if (_instance == null)
				{
					_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return _instance;
		}
	}

	public static bool HasInstance()
	{
		if (_instance == null)
		{
			_instance = (T)FindObjectOfType(typeof(T));
		}
		return _instance != null;
	}

	public virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
