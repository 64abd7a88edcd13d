// Stand-in for the game's world map scene (no scene files exist here): the world map with its region prefab, the area
// maps with a building per saloon, the label prefabs they clone and the cameras they find by name, all bare. The uids
// are the stand-in world's (stubs/GameServer/World.cs). WorldMapComponent.Init runs once, from Start, and gives up
// without the world data, so the scene's objects are made when the data has arrived, as a scene loaded after login:
// Build subscribes before the game does, so the game's own handler (PlayerNavigationController) finds them.
using System.Linq;
using com.norvira.gop_tt.client.worldnav.view;
using UnityEngine;

namespace Player
{
    public static partial class Scene
    {
        /// <summary>Each area's uid, then its saloons' uids, as the stand-in world names them.</summary>
        static readonly string[][] Areas = new GameServer.World().Saloons.GroupBy(s => s.Area).Select(a => a.Select(s => s.Uid).Prepend("r0a" + a.Key).ToArray()).ToArray();

        /// <summary>The prefabs that the maps load; the scene itself waits for the world data.</summary>
        static void World()
        {
            // The world map listens to the labels' Clicked only; a label passes drags on to the map with its UIDragObject.
            foreach (SelectableMapIcon label in new SelectableMapIcon[] { Prefab<WorldMapRegionLocationLabelComponent>("GUI Panels/Region Location Label"), Prefab<WorldMapAreaLabelComponent>("GUI Panels/Region Area Label") })
            {
                label.trigger = SelectableMapIcon.Trigger.OnClick;
                label.gameObject.AddComponent<UIDragObject>();
            }
            foreach (string kind in new[] { "Poker", "Store", "Blackjack" })
                Parts(Prefab<LocationLabel>("GUI Panels/Location Labels/" + kind + " Location Label").gameObject, "LocTimer:LocationTimer");
            Prefab<LocationLockedComponent>("GUI Panels/LocationLocked");
            Singleton<UserInfoDataProccessor>.Instance.OnGameDataLoadComplete += WorldScene;
        }

        /// <summary>The world scene's objects. The navigation camera draws one 1920 x 1080 page, the width of a region strip and of an area map.</summary>
        static void WorldScene()
        {
            Create<Camera>("NavigationCamera", c => { c.orthographicSize = 540f; c.transform.position = new Vector3(960f, 0f, -10f); });
            Create<Camera>("TopBarCamera");
            Create<DailyBonusButtonComponent>("Daily Bonus Button"); // reads the login's bonus times as it wakes
            WakeSharePopup();

            GameObject region = Bare("World Map/Region r0", "Background:UISprite");
            region.transform.Find("Background").GetComponent<UISprite>().width = 1920;
            region.AddComponent<WorldMapRegionComponent>().uid = "r0";
            Child<WorldMapRegionLocationComponent>(region.transform, "r0l0", 960f, 300f).uid = "r0l0";
            for (int i = 0; i < Areas.Length; i++)
                Child<WorldMapRegionAreaComponent>(region.transform, Areas[i][0], 480f + 960f * i, -100f).uid = Areas[i][0];
            Create<WorldMapComponent>("World Map", m => m.regionComponentResourceObjects = new[] { region.GetComponent<WorldMapRegionComponent>() });

            Transform holder = Create<AreaHolderComponent>("Area Holder").transform;
            for (int i = 0; i < Areas.Length; i++)
            {
                AreaMapComponent map = Child<AreaMapComponent>(holder, Areas[i][0], 1920f * i, 0f);
                map.uid = Areas[i][0];
                for (int j = 1; j < Areas[i].Length; j++)
                {
                    // Made inactive, so Awake finds its positions set; not filled, which would give it a stray label.
                    AreaMapLocationComponent building = Child<AreaMapLocationComponent>(map.transform, Areas[i][j], 300f * j - 900f, 0f, false);
                    building.uid = Areas[i][j];
                    building.labelPosition = Child<Transform>(building.transform, "labelPosition", 0f, 150f);
                    building.lockedPosition = Child<Transform>(building.transform, "lockedPosition");
                    building.accessibleSprite = Child<SpriteRenderer>(building.transform, "accessibleSprite");
                    building.nonAccessibleSprite = Child<SpriteRenderer>(building.transform, "nonAccessibleSprite");
                    building.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>A child object at a local position, holding T.</summary>
        static T Child<T>(Transform parent, string name, float x = 0f, float y = 0f, bool active = true) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(active);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
