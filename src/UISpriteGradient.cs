public class UISpriteGradient : UISprite
{
    public enum GradientType
    {
        HORIZONTAL = 0
    }
    public UISpriteGradient.GradientType gradientType;
    public UnityEngine.Color color1;
    public UnityEngine.Color color2;
    public UISpriteGradient()
    {
    }
    public void SetGradient(UISpriteGradient.GradientType type, UnityEngine.Color col1, UnityEngine.Color col2)
    {
        this.gradientType = type;
        this.color1 = col1;
        this.color2 = col2;
        // Makes NGUI rebuild the mesh so OnFill runs with the new colours.
        base.MarkAsChanged();
    }
    public override void OnFill(BetterList<UnityEngine.Vector3> verts, BetterList<UnityEngine.Vector2> uvs, BetterList<UnityEngine.Color32> cols)
    {
        if (this.gradientType == UISpriteGradient.GradientType.HORIZONTAL)
        {
            // Added before the base fill, so these four colours come first; the 1,2,2,1 order
            // gives each colour two of the four corners.
            cols.Add(this.color1);
            cols.Add(this.color2);
            cols.Add(this.color2);
            cols.Add(this.color1);
        }
        base.OnFill(verts, uvs, cols);
    }
}
