// Stand-in for the Unity player. Starts the game's server stand-ins (unless --no-server), builds the first scene,
// runs frames until Application.Quit or the seconds given, and sends each typed line "Type.Method [argument]"
// ("Type.Method arg1 arg2" for several parameters) from standard input to the live object of that type, as a button's
// click or SendMessage would.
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
            int dot = call.LastIndexOf('.');
            if (dot < 0) { Debug.LogWarning("Player: type Type.Method [argument]"); return; }
            string typeName = call.Substring(0, dot), method = call.Substring(dot + 1);
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName)).FirstOrDefault(t => t != null);
            UnityEngine.Object target = type != null ? UnityEngine.Object.FindObjectOfType(type) : null;
            if (target == null) { Debug.LogWarning("Player: no live " + typeName); return; }
            // One parameter takes the whole rest of the line; more take its words in turn ("" for an empty string).
            string[] args = arg == null ? new string[0] : arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => w == "\"\"" ? "" : w).ToArray();
            MethodInfo[] ms = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            Func<int, MethodInfo> fits = n => ms.FirstOrDefault(x => x.Name == method && x.GetParameters().Length >= n && x.GetParameters().Skip(n).All(p => p.IsOptional));
            MethodInfo m = fits(args.Length);
            if (m == null && args.Length > 1 && (m = fits(1)) != null) args = new[] { arg };
            Debug.Log("Player> " + line);
            if (m == null) { ((Component)target).SendMessage(method, arg, SendMessageOptions.RequireReceiver); return; }
            object[] ps = m.GetParameters().Select((p, i) => i < args.Length ? Convert.ChangeType(args[i], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture) : p.DefaultValue).ToArray();
            try { object r = m.Invoke(target, ps); if (m.ReturnType != typeof(void)) Debug.Log("Player< " + r); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}
