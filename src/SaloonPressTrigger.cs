/*
 * Component whose only member is a private OnClick with an empty body.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SaloonPressTrigger : MonoBehaviour
{

    private void OnClick()
    {
    }

}
