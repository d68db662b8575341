// Stand-in for the Facebook plug-in (Facebook.Unity): it starts at once and prints the app events
// and purchases the game logs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        /// <summary>
        /// Initialization completes and the callback runs during the call. The SDK initializes
        /// asynchronously.
        /// </summary>
        public static void Init(Action onInitComplete) { IsInitialized = true; if (onInitComplete != null) onInitComplete(); }
        public static void ActivateApp() { Debug.Log("Facebook: app activated"); }
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("Facebook event: " + logEvent + (valueToSum.HasValue ? " " + valueToSum : "") + Describe(parameters));
        }
        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("Facebook purchase: " + logPurchase + " " + currency + Describe(parameters));
        }
        static string Describe(Dictionary<string, object> parameters)
        {
            return parameters == null ? "" : " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }
}
