/*
 * Popup that quits the application on yes and closes itself on no.
 */
using UnityEngine;

public class QuitGameComponent : PopupBase
{
    public void YesPressed()
    {
        Application.Quit();
    }

    public void NoPressed()
    {
        Close(true);
    }
}
