/*
 * Lays out the table background against the main camera. Awake centres this object vertically and
 * pins each assigned overlay just outside an edge or corner of the view at sorting order 1. Start
 * puts the background and table on the Background layer, the table above the background.
 * ScaleBackground resizes only the table.
 */
using UnityEngine;

using Holoville.HOTween;

public class PokerBackgroundComponent: MonoBehaviour {
	// public members.
    public Transform overlayLeft;
	public Transform overlayRight;
	public Transform overlayTopLeft;
	public Transform overlayTopRight;
    public Transform overlayBottomLeft;
    public Transform overlayBottomRight;
	public Transform table;
    public Transform background;
    /// <summary>
    /// Scratch value reused for each placement in Awake.
    /// </summary>
    private Vector3 adjustPos;

    // on awake.
    void Awake()
    {
        // Viewport y 0.5 is the vertical middle; x and z are zeroed so only height follows the
        // camera.
        adjustPos = Camera.main.ViewportToWorldPoint(new Vector3(0, 0.5f, 0));
        adjustPos.x = 0;
        adjustPos.z = 0;
        this.transform.position = adjustPos;        
        if (overlayTopLeft != null)
        {            
            // Viewport values below 0 or above 1 lie past the visible area, so overlays sit 5%
            // beyond each edge; top ones then drop 0.4 world units.
            adjustPos = Camera.main.ViewportToWorldPoint(new Vector3(-0.05f, 1.05f, 0));
            adjustPos.y -= 0.4f;
            adjustPos.z = 0;
            this.overlayTopLeft.position = adjustPos;
            this.overlayTopLeft.GetComponent<Renderer>().sortingOrder = 1;
        }
        if (overlayTopRight != null)
        {
            adjustPos = Camera.main.ViewportToWorldPoint(new Vector3(1.05f, 1.05f, 0));
            adjustPos.y -= 0.4f;
            adjustPos.z = 0;
            this.overlayTopRight.position = adjustPos;
            this.overlayTopRight.GetComponent<Renderer>().sortingOrder = 1;
        }
        if (overlayBottomLeft != null)
        {
            adjustPos = Camera.main.ViewportToWorldPoint(new Vector3(-0.05f, -0.05f, 0));
            adjustPos.z = 0;
            this.overlayBottomLeft.position = adjustPos;
            this.overlayBottomLeft.GetComponent<Renderer>().sortingOrder = 1;
        }
        if (overlayBottomRight != null)
        {
            adjustPos = Camera.main.ViewportToWorldPoint(new Vector3(1.05f, -0.05f, 0));
            adjustPos.z = 0;
            this.overlayBottomRight.position = adjustPos;
            this.overlayBottomRight.GetComponent<Renderer>().sortingOrder = 1;
        }
        if (overlayLeft != null)
        {
            // Side overlays sit at 0.46 of the height, just under centre.
            adjustPos = Camera.main.ViewportToWorldPoint(new Vector3(-0.05f, 0.46f, 0));
            adjustPos.z = 0;
            this.overlayLeft.position = adjustPos;
            this.overlayLeft.GetComponent<Renderer>().sortingOrder = 1;
        }
        if (overlayRight != null)
        {
            adjustPos = Camera.main.ViewportToWorldPoint(new Vector3(1.05f, 0.46f, 0));
            adjustPos.z = 0;
            this.overlayRight.position = adjustPos;
            this.overlayRight.GetComponent<Renderer>().sortingOrder = 1;
        }
        // Stretches this object vertically by 2.2%.
        this.transform.localScale = new Vector3(1, 1.022f, 1);
    }

    // Use this for initialization
    void Start()
    {
        // set background sorting order.
        this.background.GetComponent<Renderer>().sortingLayerName = "Background";
        this.background.GetComponent<Renderer>().sortingOrder = 0;
        if (table != null)
        {
            this.table.GetComponent<Renderer>().sortingLayerName = "Background";
            // Same layer, so order 1 draws the table over the background at 0.
            this.table.GetComponent<Renderer>().sortingOrder = 1;
        }
    }

    // scale background.
    public void ScaleBackground(float _scale)
    {
        if (table != null)
        {
            // Multiplies the current scale, so calls compound: 2 then 2 gives four times the
            // starting size.
            table.localScale *= _scale;
        }
    }
}
