/*
 * Shows shop items as pooled buttons in an NGUI scroll grid. Each button gets the shared preview
 * window and reports item use back to this view. When an item is used, every other active button
 * whose item the user owns is set back to the owned state. Closing unhooks the handlers, hides the
 * buttons and closes the preview.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollViewItem : MonoBehaviour
{
  public UIScrollView scrollView;
  public UIGrid grid;
  public GameObject InactiveContainer;
  public GameObject ItemButton;
  public ItemPreview itemPreviewWindow;

  private Camera mCamera;
  private List<GameObject> mItemButtons = new List<GameObject>();
  
  void Awake()
  {
    mCamera = NGUITools.FindCameraForLayer(gameObject.layer);
    UIPanel panel = scrollView.GetComponent<UIPanel>();
    panel.leftAnchor.target = mCamera.transform;
    // The panel is inset 220 units from the camera's left edge and 120 from its right.
    panel.leftAnchor.absolute = 220;
    panel.rightAnchor.target = mCamera.transform;
    panel.rightAnchor.absolute = -120;
    panel.bottomAnchor.target = mCamera.transform;
    panel.bottomAnchor.absolute = 0;
    panel.topAnchor.target = mCamera.transform;
    panel.topAnchor.absolute = 0;
  }

  public void OpenView(List<ItemData> _itemList)
  {
    for(int i = 0; i < _itemList.Count; ++i)
    {
      ItemData item = _itemList[i];

      GameObject newButton = getButton();
      // Reset removes this handler again, so each open and close pair adds and removes one
      // subscription per button.
      newButton.GetComponent<ShopInfoItem>().OnItemUsed += HandleItemUsed;
      newButton.GetComponent<ShopInfoItem>().UpdateButton(item, false);
      newButton.GetComponent<ShopInfoItem>().itemPreviewWindow = itemPreviewWindow;
    }
    // Splits the items over two rows, for example 7 items give 4 per line. With fewer than 6 items
    // it is set to 0, which UIGrid treats as no limit, so they fit on one line.
    grid.maxPerLine = Mathf.CeilToInt(_itemList.Count / 2f);
    if(_itemList.Count < 6)
    {
      grid.maxPerLine = 0;
    }
    grid.Reposition();
    scrollView.ResetPosition();
  }

  public void CloseView()
  {
    Reset();
  }
  
  GameObject getButton()
  {
    foreach(GameObject itemButton in mItemButtons)
    {
      if(!NGUITools.GetActive(itemButton) )
      {
        NGUITools.SetActive(itemButton, true);
        itemButton.transform.parent = grid.transform;
        return itemButton;
      }
    }

    GameObject gameObject = NGUITools.AddChild(grid.gameObject, ItemButton);
    mItemButtons.Add(gameObject);
    return gameObject;
  }

  private void HandleItemUsed(int _itemId)
  {
    foreach(GameObject itemButton in mItemButtons)
    {
      if(NGUITools.GetActive(itemButton) )
      {
        // The used item is skipped, and other owned items are switched back to plain owned.
        if(itemButton.GetComponent<ShopInfoItem>().itemData.itemId != _itemId)
        {
          if(itemButton.GetComponent<ShopInfoItem>().itemData.userOwns)
          {
            itemButton.GetComponent<ShopInfoItem>().ToggleOwned(true);
          }
        }
      }
    }
  }

  private void Reset()
  {
    foreach(GameObject itemButton in mItemButtons)
    {
      itemButton.transform.parent = InactiveContainer.transform;
      itemButton.GetComponent<ShopInfoItem>().OnItemUsed -= HandleItemUsed;
      NGUITools.SetActive(itemButton, false);
    }

    itemPreviewWindow.ClosePreviewWindow();
  }

}
