// Stands in for Facebook's Unity SDK (Facebook.Unity): start-up and app events. Nothing is sent;
// each call is printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// This stub runs the callback at once, before returning; the real SDK initializes
        /// asynchronously and calls back later.
        /// </summary>
        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            Console.WriteLine("[facebook] initialized");
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            Console.WriteLine(IsInitialized ? "[facebook] app activated" : "[facebook] not initialized: ActivateApp ignored");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            if (!IsInitialized)
            {
                Console.WriteLine("[facebook] not initialized: event " + logEvent + " dropped");
                return;
            }
            string values = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            Console.WriteLine("[facebook] event " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + " {" + values + "}");
        }
    }
}
