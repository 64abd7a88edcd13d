/*
 * Builds the wheel's prize strip: Awake clones PrizeLabel TotalPrizes times under Holder and keeps
 * each clone's SpinningWheelPrize in PrizeList.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpinAndPlayWheel : MonoBehaviour
{

    public GameObject PrizeLabel;
    public GameObject Holder;

    public int TotalPrizes = 22;

    [HideInInspector]
    public List<SpinningWheelPrize> PrizeList = new List<SpinningWheelPrize>();

    void Awake()
    {
        for (int i = 0; i < TotalPrizes; i++)
        {
            GameObject go = Instantiate(PrizeLabel) as GameObject; 
            go.transform.parent = Holder.transform;
            // Clones sit 170 units apart starting at 170, so with 22 prizes the last one is at
            // 3740.
            go.transform.localPosition = new Vector3(0, (170 * (i + 1)), 0);
            go.transform.localScale = Vector3.one;
            PrizeList.Add(go.GetComponent<SpinningWheelPrize>());
        }

    }

}
