/*
 * Shows a list of currency-shop items as pooled buttons in an NGUI scroll grid. Awake stretches
 * the scroll panel to the camera's edges. OpenView marks the first button as valid-owned and the
 * third as most sold, and passes one sale flag to every button. It then lays out the grid and
 * resets the scroll position, which Update repeats a frame later. CloseView returns every pooled
 * button to the inactive container and hides it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollViewCurrency : MonoBehaviour
{
  public UIScrollView scrollView;
  public UIGrid grid;
  public GameObject InactiveContainer;
  public GameObject CurrencyButton;
  
  private Camera mCamera;
  private List<GameObject> mCurrencyButtons = new List<GameObject>();
  private bool updateView;
  private int frameSkip;
  
  void Awake()
  {
    mCamera = NGUITools.FindCameraForLayer(gameObject.layer);
    UIPanel panel = scrollView.GetComponent<UIPanel>();
    panel.leftAnchor.target = mCamera.transform;
    panel.leftAnchor.absolute = 0;
    panel.rightAnchor.target = mCamera.transform;
    panel.rightAnchor.absolute = 0;
    panel.bottomAnchor.target = mCamera.transform;
    panel.bottomAnchor.absolute = 0;
    panel.topAnchor.target = mCamera.transform;
    // The panel fills the camera view except for a 64-unit strip along the top.
    panel.topAnchor.absolute = -64;
  }

  public void OpenView(List<ItemData> _itemList)
  {
    // Cleared after the first button, so only index 0 is set up with validOwned true.
    bool validOwned = true;
    bool sale = checkSale(_itemList);
    for(int i = 0; i < _itemList.Count; ++i)
    {
      ItemData item = _itemList[i];
      // Only index 2 is flagged mostSold, so a list of fewer than three items has none.
      if(i == 2)
      {
        item.mostSold = true;
      }
      else
      {
        item.mostSold = false;
      }

      GameObject newButton = getButton();
      newButton.GetComponent<ShopInfoCurrency>().SetupButton(item, validOwned, sale, i);
      if(validOwned)
      {
        validOwned = false;
      }
    }

    grid.Reposition();
    scrollView.ResetPosition();
    updateView = true;
  }

  void Update()
  {
    if(updateView)
    {
      // The first Update after OpenView only counts up, and the next one resets the scroll again.
      // Because frameSkip++ runs after the reset, it stays at 1, so a later OpenView gets its
      // second reset on the very next Update.
      if(frameSkip > 0)
      {
        updateView = false;
        frameSkip = 0;
        scrollView.ResetPosition();
      }
      frameSkip++;
    }
  }
  
  public void CloseView()
  {
    Reset();
  }
  
  GameObject getButton()
  {
    // Inactive pooled buttons are reused before any new one is instantiated.
    foreach(GameObject currencyButton in mCurrencyButtons)
    {
      if(!NGUITools.GetActive(currencyButton) )
      {
        NGUITools.SetActive(currencyButton, true);
        currencyButton.transform.parent = grid.transform;
        return currencyButton;
      }
    }

    GameObject gameObject = NGUITools.AddChild(grid.gameObject, CurrencyButton);
    mCurrencyButtons.Add(gameObject);
    return gameObject;
  }

  /// <summary>
  /// One discounted item sets the sale flag for every button in the list.
  /// </summary>
  private bool checkSale(List<ItemData> _itemList)
  {
    for(int i = 0; i < _itemList.Count; ++i)
    {
      if(Singleton<ShopController>.Instance.GetDiscountData(_itemList[i].itemId) != null)
      {
        return true;
      }
    }
    return false;
  }

  private void Reset()
  {
    foreach(GameObject currencyButton in mCurrencyButtons)
    {
      currencyButton.transform.parent = InactiveContainer.transform;
      NGUITools.SetActive(currencyButton, false);
    }
  }
}
