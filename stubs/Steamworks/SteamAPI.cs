// Stand-in for Steamworks.NET's SteamAPI and Callback<T>: an in-process client whose results are queued
// and handed to the registered callbacks on RunCallbacks (as Steam does, one frame later).
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        static readonly Dictionary<Type, List<(object target, Action<object> call)>> s_handlers = new();
        static readonly List<(object callback, Action before)> s_pending = new();

        // A fresh client: nothing registered, queued or open from before.
        public static bool Init() { Shutdown(); return true; }

        // The client goes away: callbacks, queued results and its lobbies are dropped (stats are kept).
        public static void Shutdown()
        {
            s_handlers.Clear();
            s_pending.Clear();
            SteamMatchmaking.Clear();
        }

        public static void RunCallbacks()
        {
            if (s_pending.Count == 0) return;
            var batch = s_pending.ToArray();
            s_pending.Clear();
            foreach (var (callback, before) in batch)
            {
                before?.Invoke();
                if (!s_handlers.TryGetValue(callback.GetType(), out var list)) continue;
                foreach (var (target, call) in list.ToArray())
                {
                    // A handler of a destroyed component is not called any more.
                    if (target is UnityEngine.Object owner && owner == null) continue;
                    call(callback);
                }
            }
        }

        internal static void Register(Type type, object target, Action<object> call)
        {
            if (!s_handlers.TryGetValue(type, out var list)) s_handlers[type] = list = new();
            list.Add((target, call));
        }

        internal static void Post(object callback, Action before = null) => s_pending.Add((callback, before));
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        public static Callback<T> Create(DispatchDelegate func)
        {
            SteamAPI.Register(typeof(T), func.Target, param => func((T)param));
            return new Callback<T>();
        }
    }
}
