// Stand-in for UnityEngine's Android bridge (there is no Java side here): every Call on a Java object is
// printed as "android: <object>.<method>(<args>)" and kept in AndroidJavaObject.Calls without the prefix.
// The activity object is named "activity"; a field read gives a fresh object named after the field.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public static List<string> Calls { get; } = new List<string>();
        public static TextWriter Out { get; set; } = Console.Out;

        readonly string objectName;

        internal AndroidJavaObject(string objectName) { this.objectName = objectName; }

        public T Get<T>(string fieldName) => (T)(object)new AndroidJavaObject(fieldName);

        public void Call(string methodName, params object[] args)
        {
            var texts = new List<string>();
            foreach (object a in args ?? new object[0])
                texts.Add(a == null ? "null" : a is string s ? s : Convert.ToString(a, CultureInfo.InvariantCulture));
            string call = objectName + "." + methodName + "(" + string.Join(", ", texts) + ")";
            Out.WriteLine("android: " + call);
            Calls.Add(call);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject(fieldName == "currentActivity" ? "activity" : fieldName);
    }
}
