/*
 * Informational popup whose only button closes it.
 */
using UnityEngine;

public class SaloonClosedDialogueComponent : PopupBase
{

    public void ButtonPressedOke()
    {
        Close(true);
    }

    
}
