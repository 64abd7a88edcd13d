// Stand-in for the poker and blackjack tables' prefabs (no prefab files exist here): the resources that the table views
// load, built bare with the components and named children that their code looks up; the art is blank.
using System.Linq;
using UnityEngine;

namespace Player
{
    public static partial class Scene
    {
        // The parts that both table GUIs hold: the general UI with its dialogs, the players' info boxes, bets and pot.
        static readonly string[] InfoParts =
        {
            "GeneralUI:GeneralUIManager", "GeneralUI.ButtonRebuy:GUIButtonPerkRebuy", "GeneralUI.InfoShowHideCards:TimerComponent",
            "GeneralUI.Spinningwheel.spinningWheel:UIWidget", "GeneralUI.Spinningwheel.spinningWheel:SpinAndPlayWheel",
            "^GeneralUI.Spinningwheel.spinningWheel.PrizeLabel:SpinningWheelPrize", "GeneralUI.Spinningwheel.prizeDisplay:UIWidget",
            "GeneralUI.Spinningwheel.particles:SpinAndPlayParticles", "^GeneralUI.Spinningwheel.particles.Particle:SpinAndPlayParticle",
            "GeneralUI.SaloonInfo:LoadingIndicator", "GeneralUI.SaloonInfoRoyalPoker:LoadingIndicator", "GeneralUI.SaloonInfoPushFold:LoadingIndicator",
            "GeneralUI.SaloonInfoBigWin:LoadingIndicator", "GeneralUI.SaloonInfoBigWin.StartsTimeLabel:LocationTimer", "GeneralUI.SitNGoPopup:LoadingIndicator",
            "PlayerInfoUI:PlayerInfoManager", "^PlayerInfoUI.PlayerInfoBox:GUIElementPlayerInfo", "PlayerInfoUI.PlayerInfoBox.turnStatusOutline:UISprite",
            "BetInfoUI:BetInfoManager", "^BetInfoUI.BetInfo:GUIElementBetInfo", "BetInfoUI.BetInfo:UIFollowTarget", "^BetInfoUI.PotInfo:GUIElementPotInfo",
        };

        /// <summary>Blank sprites under the names that the code looks them up by.</summary>
        static Sprite[] Blank(params string[] names) =>
            names.Select(n => { Sprite s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)); s.name = n; return s; }).ToArray();

        /// <summary>The cards' art: the back and a face per suit (0 to 3) and value (0 to 12), blank.</summary>
        static readonly Sprite[] CardSprites = Blank(Enumerable.Range(0, 52).Select(i => "card_suit" + i / 13 + "_value" + i % 13).Prepend("card_back_01").ToArray());

        /// <summary>The tables' resources: poker and blackjack views, their managers, objects and backdrops.</summary>
        static void BuildTables()
        {
            Prefab<PokerParticles>("particles/PokerParticles");
            foreach (GameServer.Saloon saloon in new GameServer.World().Saloons)
            {
                GameObject backdrop = Bare("ex_assets/SaloonBackdrops/" + saloon.Uid + "_backdrop", "background:UnityEngine.SpriteRenderer");
                backdrop.AddComponent<PokerBackgroundComponent>().background = backdrop.transform.Find("background");
            }
            Resources.Ship("ex_assets/Hats/124", new Texture2D(4, 4));

            PokerGUIManager poker = Prefab<PokerGUIManager>("pokerroom/gui/Poker UI");
            Parts(poker.gameObject, InfoParts.Concat(new[] { ":UIPanel", ":LoadingIndicator",
                "TurnUI:TurnUIManager", "TurnUI.ButtonFold:GUIButtonFold", "TurnUI.ButtonCall:GUIButtonCallCheck", "TurnUI.ButtonRaise:GUIButtonRaise",
                "WaitUI:WaitUIManager", "WaitUI.ButtonCallAny:GUIButtonPreselectCall", "WaitUI.ButtonCheckFold:GUIButtonPreselectFold",
                "ChatUI:UIWidget", "ChatUI:ChatUIManager", "^ChatUI.chatMessageComponent:ChatDialogComponent",
                "ChatUI.chatMessageComponent.suggestionHolder:UnityEngine.BoxCollider",
                "ShowHideUI:ShowHideUIManager", "ShowHideUI.ButtonShowCards:GUIButtonShowCards", "ShowHideUI.ButtonHideCards:GUIButtonHideCards",
                "SitOutUI:SitOutManager", "SitOutUI.ButtonSitOut:GUIButtonImBack", "TopLayer/ButtonLeave:UIWidget", "TopLayer/ButtonLeave:GUIButtonLeave", "TopLayer/ButtonChat:GUIButtonChat", "TopLayer/ButtonCamera:GUIButtonCamera",
                "ChatInfoUI:ChatInfoManager", "^ChatInfoUI.ChatInfo:ChatDialogComponent", "ChatInfoUI.ChatInfo.suggestionHolder:UnityEngine.BoxCollider" }).ToArray());
            Dialogs(poker.GeneralUI);
            Prefab<CharactersManager>("pokerroom/managers/Manager - Characters");
            Prefab<CardsManager>("pokerroom/managers/Manager - Cards");
            Prefab<ChipsManager>("pokerroom/managers/Manager - Chips");
            Prefab<ButtonsManager>("pokerroom/managers/Manager - Buttons");
            string[] seat = { "Bet", "Button", "InfoBox", "EmoticonPosition", "ShortTextPosition", "LongTextPosition", "Card1", "Card2" };
            Bare("pokerroom/managers/PokerPositions", new[] { 2, 5 }.SelectMany(n => Enumerable.Range(1, n).SelectMany(i => seat.Select(c => n + "/Seat" + i + "/" + c))
                .Concat(new[] { "Dealer/Button", "Dealer/CardStack", "Dealer/Card2", "BetGather", "PotInfo" }.Concat(Enumerable.Range(1, 5).Select(i => "TableCard" + i)).Select(c => n + "/" + c))).ToArray());
            CharacterComponent character = Prefab<CharacterComponent>("pokerroom/objects/Character");
            Parts(character.gameObject, "ArmsMale/arm_left:Spine.Unity.SkeletonAnimation", "ArmsMale/arm_right:Spine.Unity.SkeletonAnimation",
                "ArmsFemale/arm_left:Spine.Unity.SkeletonAnimation", "ArmsFemale/arm_right:Spine.Unity.SkeletonAnimation",
                "ArmsDealer/arm_left:Spine.Unity.SkeletonAnimation", "ArmsDealer/arm_right:Spine.Unity.SkeletonAnimation");
            CardComponent card = Prefab<CardComponent>("pokerroom/objects/Card"); // the poker and blackjack tables' card
            card.cards = CardSprites;
            Parts(card.gameObject, "Highlight:UnityEngine.SpriteRenderer", "Shadow:UnityEngine.SpriteRenderer", "Overlay:UnityEngine.SpriteRenderer");
            Prefab<ChipsComponent>("pokerroom/objects/Chips").chipSprites = Blank("int_betting_stack_1"); // ChipsManager's only stack: no chip sizes are set
            Bare("pokerroom/objects/ButtonDealer");
            foreach (ChatMessageData emoticon in ChatDataConfig.getEmoticons()) Prefab<Spine.Unity.SkeletonAnimation>("emoticons/prefabs/" + emoticon.chatId);

            BlackjackGUIManager blackjack = Prefab<BlackjackGUIManager>("blackjack/gui/Blackjack UI");
            Parts(blackjack.gameObject, InfoParts.Concat(new[] { "BetUI:BetBarManager", "BetUI.betInfo/Label - Amount:UILabel",
                "OptionsUI:OptionBarManager", "TopLayer/ButtonLeave:GUIButtonBjLeave", "CardsInfoUI:CardsInfoManager", "^CardsInfoUI.CardsInfoObject:GUIElementCardsInfo",
                "CardsStatusInfoUI:CardsStatusManager", "^CardsStatusInfoUI.StatusInfo:GUIElementCardsStatusInfo" }).ToArray());
            Dialogs(blackjack.GeneralUI);
            Prefab<BjCharactersManager>("blackjack/managers/Manager - BjCharacters");
            Prefab<BjChipsManager>("blackjack/managers/Manager - BjChips");
            Prefab<BjCardsManager>("blackjack/managers/Manager - BjCards");
            Prefab<BjChipsComponent>("blackjack/objects/BjChips");
            Bare("blackjack/managers/BlackjackPositions", new[] { "Seat1/Bet", "Seat1/InfoBox", "Seat1/Card", "Seat1/CardsInfo", "Dealer/DealerCard", "Dealer/DealerCardsInfo", "BetGather" }
                .Concat(Enumerable.Range(1, 4).SelectMany(i => new[] { "Card", "Bet", "CardsInfo" }.Select(n => "Seat1/Split/" + n + i))).Select(c => "1/" + c).ToArray());
        }

        /// <summary>A table GUI's dialogs start inactive, as in its prefab; each is shown by its own Init. The spinning wheel stays
        /// active: its Awake readies the wheel that its Init turns.</summary>
        static void Dialogs(GameObject generalUI)
        {
            GeneralUIManager g = generalUI.GetComponent<GeneralUIManager>();
            foreach (Component dialog in new Component[] { g.DialogueWaitingSitnGo, g.selectBuyinDialog, g.SitNGoPopup, g.spinAndPlayPopup, g.SaloonInfo,
                g.SaloonInfoRoyalPoker, g.SaloonInfoPushFold, g.SaloonInfoBigWin, g.errorMessageDialog })
                dialog.gameObject.SetActive(false);
        }

        /// <summary>The Top Bar's table parts: the quick seat and sit & go play buttons, and the table switch buttons, one per table
        /// view, each showing that seat's two cards.</summary>
        static void TopBarTables(TopBarComponent bar)
        {
            Parts(bar.gameObject, "PlayNowButton:PlayNowButtonComponent");
            bar.PlaySitNGoButton.GetComponent<PlayNowButtonComponent>().type = PlayNowButtonComponent.PlayNowType.SITNGO;
            for (int id = 1; id <= 4; id++)
            {
                string button = "TableSwitchButtons/Table" + id;
                Parts(bar.gameObject, button + ":TableSwitchButton", button + "/Card1:UI2DSprite", button + "/Card1:CardGUIComponent", button + "/Card2:UI2DSprite", button + "/Card2:CardGUIComponent");
                TableSwitchButton b = bar.TableSwitchButtons.transform.Find("Table" + id).GetComponent<TableSwitchButton>();
                b.ButtonId = id;
                b.Cards = b.GetComponentsInChildren<CardGUIComponent>(true).ToList();
                foreach (CardGUIComponent c in b.Cards) c.cards = CardSprites;
            }
        }
    }
}
