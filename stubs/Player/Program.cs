// Stand-in for the Unity player. Starts the game's server stand-ins (unless --no-server), builds the first scene,
// runs frames until Application.Quit or the seconds given, and sends each typed line "Type.Method [argument]"
// ("Type.Method arg1 arg2" for several parameters; "Type.Field.Method" for a field of that object, "Type.Field" to read
// it; "Type[1].Method" for the second live object of that type) from standard input to the live object of that type,
// as a button's click, SendMessage or a typing user would.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            double seconds = args.Length > 0 && double.TryParse(args[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double s) ? s : double.PositiveInfinity;
            if (!args.Contains("--no-server"))
            {
                new GameServer.ApiServer(5080, 9933).Start();
                new GameServer.TableServer(9933).Start();
            }
            var config = new LocalServerConfig();
            config.SetVariables();
            InternetReachabilityVerifier.Url = config.apiUrl;
            Scene.Build(config.apiManagerProfile);
            Frames.SceneLoaded += name => Scene.Build(config.apiManagerProfile); // the restart and logout scenes lead back to the start
            new Thread(() =>
            {
                var input = new System.IO.StreamReader(Console.OpenStandardInput());
                string line;
                while ((line = input.ReadLine()) != null) { string l = line; Frames.Post(() => Send(l)); }
            }) { IsBackground = true }.Start();
            Frames.RunFor(seconds);
            Console.WriteLine(Frames.QuitRequested ? "Player: Application.Quit" : "Player: time is up");
            return 0;
        }

        /// <summary>Calls Method on the live object of Type, with the argument converted to its parameter; else sends it as a message.</summary>
        public static void Send(string line)
        {
            line = line.Trim();
            if (line.Length == 0) return;
            string call = line.Split(' ')[0], arg = line.Length > call.Length ? line.Substring(call.Length + 1) : null;
            // "Type[n]" is the n-th live object of that type (from 0), e.g. the second row of a list.
            int index = 0, open = call.IndexOf('['), close = call.IndexOf(']');
            if (open > 0 && close > open && int.TryParse(call.Substring(open + 1, close - open - 1), out index)) call = call.Remove(open, close - open + 1);
            string[] names = call.Split('.');
            if (names.Length < 2) { Debug.LogWarning("Player: type Type.Method [argument]"); return; }
            // The longest leading part that names a type; the names between it and the method are fields or properties
            // of the live object, followed in turn (e.g. ClaimCouponPopup.CodeInput.set_value).
            int n = names.Length - 1;
            Type type = null;
            Func<string, Type> named = name => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetTypes().FirstOrDefault(t => t.Name == name || t.FullName == name)).FirstOrDefault(t => t != null);
            while (n > 0 && (type = named(string.Join(".", names.Take(n)))) == null) n--;
            object target = type != null ? UnityEngine.Object.FindObjectsOfType(type).ElementAtOrDefault(index) : null;
            foreach (string member in names.Skip(n).Take(names.Length - 1 - n))
            {
                Member(type, target, member, out target);
                type = target?.GetType();
            }
            string method = names[names.Length - 1];
            bool statics = type != null && type.IsAbstract && type.IsSealed; // a static class: its members need no live object
            if (!statics && (target == null || target is UnityEngine.Object o && o == null)) { Debug.LogWarning("Player: no live " + string.Join(".", names.Take(names.Length - 1))); return; }
            // One parameter takes the whole rest of the line; more take its words in turn ("" for an empty string).
            string[] args = arg == null ? new string[0] : arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => w == "\"\"" ? "" : w).ToArray();
            MethodInfo[] ms = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            Func<int, MethodInfo> fits = count => ms.FirstOrDefault(x => x.Name == method && x.GetParameters().Length >= count && x.GetParameters().Skip(count).All(p => p.IsOptional));
            MethodInfo m = fits(args.Length);
            if (m == null && args.Length > 1 && (m = fits(1)) != null) args = new[] { arg };
            Debug.Log("Player> " + line);
            if (m == null && arg == null && Member(type, target, method, out object value)) { Debug.Log("Player< " + value); return; } // a field or property is read
            if (m == null) { (target as Component)?.SendMessage(method, arg, SendMessageOptions.RequireReceiver); return; }
            object[] ps = m.GetParameters().Select((p, i) => i < args.Length ? Convert.ChangeType(args[i], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture) : p.DefaultValue).ToArray();
            try { object r = m.Invoke(target, ps); if (m.ReturnType != typeof(void)) Debug.Log("Player< " + r); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>The value of a field or property of the object (of a static class: of the type), if it has one of that name.</summary>
        static bool Member(Type type, object target, string name, out object value)
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo f = type?.GetField(name, any);
            PropertyInfo p = f == null ? type?.GetProperty(name, any) : null;
            if (target == null && !(f?.IsStatic ?? p?.GetMethod?.IsStatic ?? false)) { value = null; return false; }
            value = f != null ? f.GetValue(target) : p?.GetValue(target);
            return f != null || p != null;
        }
    }
}
