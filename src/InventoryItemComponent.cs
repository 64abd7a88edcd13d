/*
 * Drives one cell of an inventory list. UpdateInfo fills the cell from an ItemData, marks it as in
 * use, and loads and sizes its picture by appearance type. SetNoButton instead turns the cell into
 * an empty choice with no picture or labels. Taps reach InventoryController through ButtonPressed,
 * but NGUI's OnPress and OnDrag callbacks first track horizontal drag distance, so scrolling the
 * list is not taken as a tap.
 */
using UnityEngine;

using com.norvira.unity.assets;

public class InventoryItemComponent : MonoBehaviour
{
    public UITexture ItemTexture;
    public UILabel NameLabel;
    public UILabel CategoryLabel;
    public UILabel NewLabel;
    public UILabel NoButton;
    public GameObject ItemSelectedBG;
    public GameObject Check;
    public GameObject New;

    private Texture itemTexture;
    private ItemData itemData;
    /// <summary>
    /// Horizontal drag distance summed since the last press down; it is compared against 10 to tell
    /// a scroll from a tap.
    /// </summary>
    private float deltaDrag = 0;
    private bool dragging;
    private bool noButton;
    private UIDragScrollView dragScrollview;

    void Awake()
    {
        ToggleButtonInUse(false);
        ToggleNew(false);
        // Cached for setScrollView, which uses it without a null check.
        dragScrollview = GetComponent<UIDragScrollView>();
        if (NoButton)
            NGUITools.SetActive(NoButton.gameObject, false);
    }

    public void UpdateInfo(ItemData _data, bool _inUse, UIScrollView _view = null)
    {
        itemData = _data;
        if (NameLabel)
            NameLabel.text = itemData.name;
        if (CategoryLabel)
            CategoryLabel.text = string.Empty;
        NewLabel.text = "New!";
        if (_inUse)
            ToggleButtonInUse(true);
        else
            ToggleButtonInUse(false);

        if (itemTexture == null)
        {
            // The item's image value, as a string, is the asset name, and it is looked up under
            // each listed folder.
            ItemTexture.mainTexture = AssetBundleController.GetAsset<Texture>(itemData.image.ToString(), new string[]{
                "ex_assets/Hats/",
                "ex_assets/Buttons/",
                "ex_assets/Shirts/",
                "ex_assets/ClientChests/"
            });
            // MakePixelPerfect sets width and height to the texture's own size, so the shrinks
            // below start from that size; e.g. a 100 by 100 shirt becomes 80 by 80 and, with the
            // 0.9 scale, shows at 72.
            ItemTexture.MakePixelPerfect();
            ItemTexture.transform.localScale = new Vector3(0.9f, 0.9f, 1);
            if (_data.appearanceType == "shirt")
            {
                ItemTexture.color = _data.shirtColor;
                ItemTexture.width = Mathf.RoundToInt(ItemTexture.width * .8f);
                ItemTexture.height = Mathf.RoundToInt(ItemTexture.height * .8f);
            }
            if (_data.appearanceType == "pin")
            {
                ItemTexture.width = Mathf.RoundToInt(ItemTexture.width * .8f);
                ItemTexture.height = Mathf.RoundToInt(ItemTexture.height * .8f);
            }
        }

        if (_view != null)
            setScrollView(_view);
    }

    private void setScrollView(UIScrollView _view)
    {
        dragScrollview.scrollView = _view;
    }

    public void ButtonPressed()
    {
        // A press that ends a drag of more than 10 units counts as a scroll, not a choice.
        if (dragging)
            return;
        // The empty choice reports the pin type with item id -1 in place of a real item.
        if (noButton)
            InventoryController.Instance.OnItemButtonPressed("pin", -1);
        else
            InventoryController.Instance.OnItemButtonPressed(itemData.appearanceType, itemData.itemId);
    }

    public void ToggleButtonInUse(bool _toggle)
    {
        NGUITools.SetActive(ItemSelectedBG, _toggle);
        NGUITools.SetActive(Check, _toggle);
    }

    public void SetNoButton(bool _inUse = false)
    {
        noButton = true;
        NGUITools.SetActive(NoButton.gameObject, true);
        NGUITools.SetActive(ItemTexture.gameObject, false);
        if (NameLabel)
            NGUITools.SetActive(NameLabel.gameObject, false);
        if (CategoryLabel)
            NGUITools.SetActive(CategoryLabel.gameObject, false);
        NGUITools.SetActive(NewLabel.gameObject, false);
        NGUITools.SetActive(New.gameObject, false);
        // The highlight is cleared first so an earlier in-use state does not linger; it is set
        // again only when _inUse is true.
        ToggleButtonInUse(false);
        if (_inUse)
            ToggleButtonInUse(true);
    }

    private void ToggleNew(bool _toggle)
    {
        NGUITools.SetActive(New, _toggle);
        NGUITools.SetActive(NewLabel.gameObject, _toggle);
    }

    private void OnPress(bool _isDown)
    {
        if (_isDown)
        {
            deltaDrag = 0;
            dragging = false;
        }
    }
    private void OnDrag(Vector2 delta)
    {
        // Only x movement counts. For example, drags of 4, 3 and 5 units sum to 12, which passes
        // 10, and dragging then stays true until the next press down resets it.
        deltaDrag += Mathf.Abs(delta.x);
        if (deltaDrag > 10)
            dragging = true;
    }
}
