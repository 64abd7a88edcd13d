/// <summary>
/// Draws the sprite through the base fill, then overwrites the vertex colours that fill added with
/// two colours in a horizontal pattern; SetGradient stores the type and both colours, then calls
/// MarkAsChanged.
/// </summary>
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
        base.MarkAsChanged();
    }
    public override void OnFill(BetterList<UnityEngine.Vector3> verts, BetterList<UnityEngine.Vector2> uvs, BetterList<UnityEngine.Color32> cols)
    {
        // Size before the base fill, so only the colours added for this sprite are replaced.
        int offset = cols.size;
        base.OnFill(verts, uvs, cols);
        if (this.gradientType == UISpriteGradient.GradientType.HORIZONTAL)
        {
            // Replaces the colours the base fill just added; the 1,2,2,1 order
            // gives each colour two of the four corners.
            for (int i = offset; i < cols.size; i++)
            {
                // Position within each group of four, e.g. the sixth added vertex gives 5 % 4 = 1,
                // so color2.
                int corner = (i - offset) % 4;
                cols.buffer[i] = (corner == 0 || corner == 3) ? this.color1 : this.color2;
            }
        }
    }
}
