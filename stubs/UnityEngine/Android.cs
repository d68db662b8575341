// Stand-in for the Unity engine's Android Java bridge (AndroidJavaClass, AndroidJavaObject,
// AndroidJNI) and the billing plug-in behind the Unity activity. The device answers from
// DeviceSettings: no other app is installed and there is no installer. The billing plug-in answers
// every purchase unpaid (onError, billing unavailable); only a test's own call to Billing.PayNext
// makes it answer the next purchase as paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) { Android.Answer(className, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return (T)(Android.Answer(className, methodName, args) ?? default(T)); }
        public T CallStatic<T>(string methodName, params object[] args) { return Call<T>(methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
        public T Get<T>(string fieldName) { return Call<T>(fieldName); }
        public T GetStatic<T>(string fieldName) { return Call<T>(fieldName); }
        /// <summary>
        /// Does nothing here; Unity's Dispose frees the Java reference the object holds.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        /// <summary>
        /// Returns 0 without attaching anything; Unity attaches the thread to the Java VM.
        /// </summary>
        public static int AttachCurrentThread() { return 0; }
    }

    /// <summary>The billing plug-in's side of a purchase; a test may make the next purchase pay.</summary>
    public static class Billing
    {
        static Billing() { Engine.Resetting += () => { listener = ""; items = new string[0]; payNext = false; }; }
        internal static string listener = "";
        internal static string[] items = new string[0];
        internal static bool payNext;
        public static void PayNext() { payNext = true; }

        internal static void Send(string method, string value)
        {
            string target = listener;
            Engine.Later(() =>
            {
                GameObject go = GameObject.Find(target);
                if (go != null) go.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
            });
        }
    }

    static class Android
    {
        /// <summary>
        /// Answers by method name alone: the class name only reaches the log line, so a listed name
        /// answers alike on any object, and a name not listed is logged and answers null where
        /// Unity would call into Java.
        /// </summary>
        internal static object Answer(string className, string method, object[] args)
        {
            switch (method)
            {
                case "currentActivity": return new AndroidJavaObject("activity");
                case "getApplicationContext": return new AndroidJavaObject("context");
                case "getPackageManager": return new AndroidJavaObject("packageManager");
                case "getPackageInfo": return new AndroidJavaObject("packageInfo");
                case "GET_ACTIVITIES": return 1;
                case "versionCode": return DeviceSettings.versionCode;
                case "getPackageName": return DeviceSettings.packageName;
                case "getDefault": return new AndroidJavaObject("locale");
                case "toString": return DeviceSettings.locale;
                case "getSystemService": return new AndroidJavaObject((string)args[0]);
                case "getNetworkCountryIso": return DeviceSettings.region;
                case "getLaunchIntentForPackage": return null;
                case "getInstallerPackageName": return null;
                case "CheckRecoveryPurchase": return null;
                case "parse": return new AndroidJavaObject("uri");
                case "SetEventListenerObjectName": Billing.listener = (string)args[0]; return null;
                case "Initilaize":
                    Billing.items = ((string)args[3]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    Billing.Send("onSetupFinished", "0");
                    return null;
                case "RequestSKUPrices":
                    Billing.Send("onRecivedSKUPrice", string.Join("@", Billing.items.Select(i => "Error")));
                    return null;
                case "PurchaseItem":
                    if (Billing.payNext) { Billing.payNext = false; Billing.Send("onPurchaseFinished", (string)args[0]); }
                    else Billing.Send("onError", "3");
                    return null;
            }
            Debug.Log("Android: " + className + "." + method + "(" + string.Join(", ", args) + ")");
            return null;
        }
    }
}
