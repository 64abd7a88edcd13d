// Stand-in for the first scene of the game (no scene files exist here): creates the objects that the start
// and login path read, with the values the inspector would give them and bare widgets for their references.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class Scene
    {
        /// <summary>Adds a component as a scene would: its serialized fields are set before Awake runs.</summary>
        public static T Create<T>(string name, Action<T> inspector = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            T c = go.AddComponent<T>();
            Fill(c);
            inspector?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        /// <summary>Gives every empty object reference of a component a bare child holding that type, as a prefab's widgets would be.</summary>
        public static void Fill(Component c)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) as UnityEngine.Object != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(GameObject) || ft == typeof(Transform) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft.Assembly == typeof(UILabel).Assembly))
                    {
                        var child = new GameObject(f.Name);
                        child.transform.SetParent(c.transform, false);
                        f.SetValue(c, ft == typeof(GameObject) ? child : ft == typeof(Transform) ? child.transform : (object)child.AddComponent(ft));
                    }
                }
        }

        /// <summary>The objects of the first scene that GameRunner's start and the login screen read.</summary>
        public static void Build(string apiManagerProfile)
        {
            Create<ApiManager>("ApiManager", m =>
            {
                var proxies = new List<ApiProxyConfig> { new ApiProxyConfig { apiProxyClass = m.gameObject.AddComponent<SACanvasInAppsApiProxy>(), settings = new List<KeyValuePair>() } };
                m.ProfileLists = new List<ApiProfileList> { new ApiProfileList { Name = apiManagerProfile, StorageApiList = new List<ApiProxyConfig>(),
                    AnalyticApiList = new List<ApiProxyConfig>(), PurchageApiList = proxies, AdvertisementApiList = new List<ApiProxyConfig>(), SocialApiList = new List<ApiProxyConfig>() } };
            });
            Create<LoadingAndLoginComponent>("Loader");
            Create<GameRunner>("GameRunner", g => { g.serverType = GameRunner.ServerType.LocalServerConfig; g.runType = GameRunner.RunType.START; });
        }
    }
}
