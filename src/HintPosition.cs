/*
 * Registers this transform in HintsController under HintName so that hint is placed over it. A
 * later registration with the same name replaces the earlier one.
 */
using UnityEngine;

public class HintPosition : MonoBehaviour
{
	public string HintName;

	private void Awake() {

		if (HintName == null)return;

		AddName(HintName);
	}

	public void AddName(string _name)
	{
		if (Singleton<HintsController>.Instance.HintPositions.ContainsKey(_name))
		{
			Singleton<HintsController>.Instance.HintPositions[_name] = transform;
		}
		else
		{
			Singleton<HintsController>.Instance.HintPositions.Add(_name, transform);
		}
	}
}
