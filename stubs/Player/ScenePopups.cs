// Stand-in for the popup prefabs of the first scene's "Popup Loader" (no prefab files exist): one bare, inactive popup
// for each name that the game opens, closes or triggers, with the parts that its code reads (../shared/views.md part B),
// and the background blocker that PopupManager.Init loads.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static partial class Scene
    {
        const int InPoker = 1, InShop = 2, InTutorial = 4;

        /// <summary>A popup prefab under the name its callers use, shown at a table, in the shop or during the tutorial as its
        /// use needs; inactive, so that it wakes when it first opens (after the config and the login data are in).</summary>
        static T Popup<T>(string name, int showIn, params string[] parts) where T : PopupBase
        {
            return Create<T>(name, p =>
            {
                p.PopupName = name;
                p.ShowInPoker = (showIn & InPoker) != 0; p.ShowInShop = (showIn & InShop) != 0; p.ShowInTutorial = (showIn & InTutorial) != 0;
                Parts(p.gameObject, parts);
            }, false);
        }

        /// <summary>A shop tile (ShopInfoItem) behind a field: the named labels its badges and buttons write.</summary>
        static string[] ShopTile(string field)
        {
            return new[] { "^" + field + ":ShopInfoItem", field + ":LoadingIndicator", field + ".MostSold/Label - Deal:UILabel", field + ".Discount/Label - Discount:UILabel",
                field + ".ButtonBuyWithChipsSale/Label - New:UILabel", field + ".ButtonBuyWithChipsSale/Label - Old:UILabel", field + ".ButtonBuyWithGoldSale/Label - New:UILabel",
                field + ".ButtonBuyWithGoldSale/Label - Old:UILabel", field + ".ButtonBuyWithChips/Label:UILabel", field + ".ButtonBuyWithGold/Label:UILabel", field + ".Lock/Label - Level:UILabel" };
        }

        /// <summary>The popups of LoaderComponent.PopupList.</summary>
        static List<PopupBase> Popups()
        {
            Prefab<UIEventTrigger>("popupmanager/BackgroundBlocker").gameObject.AddComponent<UIPanel>();
            var blackjack = Popup<PopupBlackjackInfo>("BlackjackInfoPopup", InPoker | InTutorial, "/rookie:PopupBlackjackButton", "/novice:PopupBlackjackButton", "/expert:PopupBlackjackButton");
            blackjack.Buttons = blackjack.GetComponentsInChildren<PopupBlackjackButton>(true).Select(b => { b.ProfileName = b.name; return b.gameObject; }).ToArray();
            return new List<PopupBase>
            {
                blackjack,
                Popup<ExitSaloonComponent>("ExitSaloonPopup", InPoker | InTutorial),
                Popup<HatSelectionView>("HatSelectionPopup", InPoker | InTutorial, ShopTile("selectionBox").Append(":LoadingIndicator").ToArray()),
                Popup<BigWinCoolDownDialogue>("BigWinCoolDownPopup", InPoker | InTutorial),
                Popup<ChatScreen>("PokerChatMenu", InPoker | InTutorial, "^ChatComponent:ChatDialogComponent", "ChatComponent.suggestionHolder:UnityEngine.BoxCollider"),
                Popup<SaloonSelectPopup>("SaloonSelectPopup", InPoker | InTutorial, "/Sprite - Outline:UISprite", "^SaloonObject:ListObjectSaloon"),
            };
        }
    }
}
