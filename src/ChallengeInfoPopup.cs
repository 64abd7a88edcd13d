/*
 * Popup type for challenge info, with no behavior beyond PopupBase.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeInfoPopup : PopupBase
{
}
