// Stand-in for the first scene of the game (no scene files exist here): creates the objects that the start
// and login path read, with the values the inspector would give them and bare widgets for their references.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static partial class Scene
    {
        /// <summary>Adds a component as a scene would: its serialized fields are set before Awake runs.</summary>
        public static T Create<T>(string name, Action<T> inspector = null, bool active = true) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            T c = go.AddComponent<T>();
            Fill(c);
            inspector?.Invoke(c);
            go.SetActive(active);
            return c;
        }

        /// <summary>Gives every empty object reference of a component a bare child holding that type, as a prefab's widgets
        /// would be, and every empty array none; the game's own components among them get theirs in turn, a few levels deep.</summary>
        public static void Fill(Component c, int depth = 3)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector)) || f.GetValue(c) as UnityEngine.Object != null) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray && f.GetValue(c) == null) { f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); continue; } // serialized arrays are never null
                    bool widget = typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(MonoBehaviour) && ft != typeof(Component) && ft != typeof(Behaviour);
                    if (ft != typeof(GameObject) && ft != typeof(Transform) && !widget) continue;
                    var child = new GameObject(f.Name);
                    child.transform.SetParent(c.transform, false);
                    if (ft == typeof(GameObject)) f.SetValue(c, child);
                    else if (ft == typeof(Transform)) f.SetValue(c, child.transform);
                    else
                    {
                        Component added = child.AddComponent(ft);
                        f.SetValue(c, added);
                        if (depth > 0 && ft.Assembly == c.GetType().Assembly) Fill(added, depth - 1);
                    }
                }
        }

        /// <summary>Ships a bare prefab holding T under a Resources path, as the build's resources would.</summary>
        public static T Prefab<T>(string path) where T : Component
        {
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            Resources.Ship(path, go);
            T c = go.AddComponent<T>();
            Fill(c);
            return c;
        }

        /// <summary>Ships a bare prefab made of named children ("name" or "name:Widget") that its users look up by name.</summary>
        static GameObject Bare(string path, params string[] children)
        {
            var go = new GameObject(path);
            Resources.Ship(path, go);
            Parts(go, children.Select(c => "/" + c).ToArray());
            return go;
        }

        /// <summary>Gives a prefab its parts: "Field.Field/Child:Type" adds Type (and its widgets) to the object that the fields
        /// lead to, or to its named child; without ":Type" the child is left bare. A leading "^" makes the object a prefab of
        /// its own that the field refers to, as the effects and screens that the game clones are.</summary>
        static void Parts(GameObject go, params string[] parts)
        {
            foreach (string p in parts)
            {
                string[] part = p.TrimStart('^').Split(':'), path = part[0].Split('/');
                GameObject at = go;
                foreach (string name in path[0].Split('.', StringSplitOptions.RemoveEmptyEntries))
                {
                    object held = at.GetComponents<Component>().Select(k => k.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(k)).First(v => v != null);
                    at = held as GameObject ?? ((Component)held).gameObject;
                }
                foreach (string name in path.Skip(1))
                {
                    Transform child = at.transform.Find(name);
                    if (child == null) { child = new GameObject(name).transform; child.SetParent(at.transform, false); }
                    at = child.gameObject;
                }
                if (part.Length > 1) Fill(at.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(part[1])).First(t => t != null)));
                if (p.StartsWith("^")) { Resources.Ship(go.name + "/" + part[0], at); at.transform.SetParent(null, false); }
            }
        }

        /// <summary>The hints that src shows by name, under the names that HintsView looks up, inactive until the queue opens
        /// them. The starter flow's show during the tutorial; the table's show at a table, and a tap closes them; the
        /// unlocked-saloon prompts follow the first and the second saloon unlocked.</summary>
        static void Hints(Transform holder)
        {
            const int Tutorial = 1, Table = 2;
            foreach ((string name, Type type, int showIn) in new[] { ("SelectGender", typeof(HintSelectGender), Tutorial), ("FreeChips", typeof(HintFreeChips), Tutorial),
                ("EnterArea", typeof(HintEnterArea), Tutorial), ("EnterBeginnersLake", typeof(HintMessage), Tutorial), ("PlayPoker", typeof(HintMessage), Tutorial),
                ("HintYourTurn", typeof(HintMessage), Table), ("HintLastHandResults", typeof(HintMessage), Table), ("HintChat", typeof(HintMessage), Table),
                ("HintAvatar", typeof(HintMessage), Table), ("HintAchievements", typeof(HintMessage), Table),
                ("UnlockedSaloon", typeof(HintUnlockedSaloon), Table), ("UnlockedSitandgo", typeof(HintUnlockedSaloon), Table) })
            {
                var go = new GameObject(name);
                go.SetActive(false);
                go.transform.SetParent(holder, false);
                if (type == typeof(HintSelectGender)) Fill(go.AddComponent<LoadingIndicator>());
                var hint = (HintBase)go.AddComponent(type);
                Fill(hint);
                hint.Name = name;
                hint.ShowInTutorial = showIn == Tutorial;
                hint.ShowInPoker = showIn == Table;
                if (type == typeof(HintUnlockedSaloon)) hint.CustomCheckList.Add(new CustomCheck { CheckName = "CheckSaloonsUnlocked", CheckValue = name == "UnlockedSaloon" ? 1 : 2 });
            }
        }

        /// <summary>The objects of the first scene that GameRunner's start and the login screen read.</summary>
        public static void Build(string apiManagerProfile)
        {
            Create<Camera>("Main Camera", c => c.tag = "MainCamera");
            BuildTables();
            Prefab<LoadingOverlayComponent>("general/Loading Overlay");
            Bare("LoadingIndicator", "Sprite - Loader:UISprite", "Label - Message Result:UILabel", "Label - Message Loading:UILabel");
            GameObject hints = Bare("Hints", "InputBlocker", "Holder - Hints");
            Hints(hints.transform.Find("Holder - Hints"));
            hints.AddComponent<HintsView>();
            Parts(Prefab<TopBarComponent>("topbar/Top Bar").gameObject, "/FacebookInviteBlocker:FacebookInviteFriendsBlocker", "/Popups",
                "ChipsButton:ChipsButtonComponent", "GoldButton:GoldButtonComponent", "XpButton:XpButtonComponent", "AchievementButton:AchievementButtonComponent",
                "InventoryButton:InventoryButtonComponent", "MessageButton:MessageButtonComponent", "PlaySitNGoButton:PlayNowButtonComponent",
                "QuickNavButton:QuickNavButtonComponent", "QuickNavButton/Sprite - Arrow Left", "QuickNavButton/Sprite - Arrow Right", "QuickNavButton/Label - Area Name:UILabel",
                "SaleIndicator:SaleIndicatorComponent", "SaleIndicator.timeDisplay:UILabel", "TableSwitchButtons:TablesSwitchComponent", "uiCamera:UnityEngine.Camera",
                "^GoldChipsXpEffectGameObject:GoldChipsXpEffect", "GoldChipsXpEffectGameObject.effectIcon:UISprite", "^GoldChipsXpEffectGameObject.effectIcon:EffectIcon",
                "GoldChipsXpEffectGameObject.splashIcon:UISprite", "^GoldChipsXpEffectGameObject.splashIcon:SplashIcon", "GoldChipsXpEffectGameObject.splashIcon.particles:UnityEngine.ParticleSystem",
                "^GoldChipsXpEffectGameObject.effectAmountLabel:UILabel", "^GoldChipsXpEffectGameObject.infoObject:InfoObject", "GoldChipsXpEffectGameObject.itemIcon:UITexture", "^GoldChipsXpEffectGameObject.itemIcon:EffectItem",
                "GoldChipsXpEffectGameObject.spriteIcon:UISprite", "^GoldChipsXpEffectGameObject.spriteIcon:EffectSprite",
                "^ShopScreen:ShopDialogueContainerComponent", "ShopScreen.CloseButton/Button:UIWidget", "^ShopScreen.sideBarScript.SideMenuButton:ShopSideMenuButton");
            TopBarTables(Resources.Load<TopBarComponent>("topbar/Top Bar"));
            DefaultDialogue message = Prefab<DefaultDialogue>("general/Message Popup");
            Create<LoaderComponent>("Popup Loader", l => { l.DefaultPopup = message.gameObject; l.PopupList = Popups(); Parts(l.gameObject, "/Popups", ":LoadingIndicator"); });
            Create<ApiManager>("ApiManager", m =>
            {
                var proxies = new List<ApiProxyConfig> { new ApiProxyConfig { apiProxyClass = m.gameObject.AddComponent<SACanvasInAppsApiProxy>(), settings = new List<KeyValuePair>() } };
                m.ProfileLists = new List<ApiProfileList> { new ApiProfileList { Name = apiManagerProfile, StorageApiList = new List<ApiProxyConfig>(),
                    AnalyticApiList = new List<ApiProxyConfig>(), PurchageApiList = proxies, AdvertisementApiList = new List<ApiProxyConfig>(), SocialApiList = new List<ApiProxyConfig>() } };
            });
            Create<LoadingAndLoginComponent>("Loader", null, false);
            Create<GameRunner>("GameRunner", g => { g.serverType = GameRunner.ServerType.LocalServerConfig; g.runType = GameRunner.RunType.START; });
            World();
        }
    }
}
