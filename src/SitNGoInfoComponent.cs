/*
 * Popup that OpenPopup shows; while open, any left mouse press closes it, even a press on the
 * popup itself.
 */
using UnityEngine;

public class SitNGoInfoComponent : MonoBehaviour
{
    bool mOpen = false;

    void Update()
    {
        if ( Input.GetMouseButtonDown( 0 ) )
        {
            if ( mOpen == true )
            {
                ClosePopup();
            }
        }
    }

    public void ClosePopup()
    {
        mOpen = false;
        NGUITools.SetActive( this.gameObject, false );
    }

    public void OpenPopup()
    {
        mOpen = true;
        NGUITools.SetActive( this.gameObject, true );
    }
}
