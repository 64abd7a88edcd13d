/*
 * Sets one wheel entry's amount text, chip icon and colour from its index in the prize list.
 */
using UnityEngine;

public class SpinningWheelPrize : MonoBehaviour
{
    public UISprite prizeImg;
    public UILabel txtPrize;
    public UILabel txtCurrency;

    public Color32 blue;
    public Color32 red;
    public Color32 neutral;

    public void Init(int prizeIndex, int multi, long prize)
    {
        txtPrize.text = UITools.ShortFormatNumber(prize, 1000);

        // The icon number falls as the index rises and stops at 0: index 0 gives chips05, 3 gives
        // chips02, and 6 or more gives chips00.
        int index = 5 - prizeIndex;
		if ( index < 0) index = 0;
		prizeImg.spriteName = "cur_icon_chips0" + index;
        prizeImg.MakePixelPerfect();

        Color32 color;
        // Indices 0 and 1 are red, 2 and 3 blue, and the rest neutral.
        if (prizeIndex < 2)
        {
            color = red;
        }
        else if (prizeIndex < 4)
        {
            color = blue;
        }
        else
        {
            color = neutral;
        }

        
        txtCurrency.color = color;
        txtPrize.color = color;
    }

}
