/*
 * Clears every checkmark in checkMarks, used when the buy-in dialog opens.
 */
using UnityEngine;

public class SelectBuyinSettingsComponent : MonoBehaviour
{
    public CheckMarkComponent[] checkMarks;

    public void ResetSettings()
    {
        for (int a = 0; a < checkMarks.Length; a++)
        {
            checkMarks[a].status = false;
        }
    }
}
