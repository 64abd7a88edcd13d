/*
 * Badge with an image and progress text: Reset sets the image and hides the badge, and Show
 * reveals it with text such as 2 / 5.
 */
using UnityEngine;

public class SitNGoBigBadgeComponent : MonoBehaviour
{
    public UILabel progressionLabel;
    public UITexture image;

    void Start()
    {

    }

    public void Reset( Texture texture )
    {
        image.mainTexture = texture;

        NGUITools.SetActive( this.gameObject, false );
    }

    public void Show( int currentProgression, int maxProgression )
    {
        NGUITools.SetActive( this.gameObject, true );

        progressionLabel.text = currentProgression + " / " + maxProgression;
    }
}
