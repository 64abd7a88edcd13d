// Stand-in for Unity's Android bridge: off Android there is no Java VM, so calls do nothing and return defaults.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public string className { get; }
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => default;
        public T GetStatic<T>(string fieldName) => default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
