using UnityEngine;

public class GopUtil
{
	/// <summary>
	/// Truncates toward zero rather than rounding: 2.7 gives 2, -2.7 gives -2.
	/// </summary>
	public static long RoundToLong(double d)
	{
		return (long) d;
	}
}

public static class MethodExtensionForMonoBehaviourTransform
{
	/// <summary>
	/// Gets or add a component. Usage example:
	/// BoxCollider boxCollider = transform.GetOrAddComponent<BoxCollider>();
	/// </summary>
	public static T GetOrAddComponent<T>(this Component child) where T : Component
	{
		T result = child.GetComponent<T>();
		if (result == null)
		{
			result = child.gameObject.AddComponent<T>();
		}
		return result;
	}
}
