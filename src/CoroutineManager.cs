using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics
{
    internal static class CoroutineManager
    {
        // The actual shared class with a host coroutine that we bedazzle with our own coroutines to adapt it to our needs
        internal static GameObject s_GameObject;
        internal static MonoBehaviour s_CoroutineHost;

        internal static MonoBehaviour coroutineHost
        {
            get
            {
                if (s_CoroutineHost != null)
                    return s_CoroutineHost;

                // Created lazily on first use and reused while the host component is alive;
                // Unity's null check also treats a destroyed host as missing, so a new one is
                // made.
                var go = new GameObject("Unity CloudRegistration Coroutine Host");
                // Hidden from the hierarchy and skipped by scene saving and unloading.
                go.hideFlags = HideFlags.HideAndDontSave;
                s_GameObject = go;
                s_CoroutineHost = s_GameObject.AddComponent(typeof(MonoBehaviour)) as MonoBehaviour;
                // Keeps the host across scene loads so running coroutines are not stopped.
                GameObject.DontDestroyOnLoad(s_GameObject);
                return s_CoroutineHost;
            }
        }

        internal static Coroutine StartCoroutine(IEnumerator enumerator)
        {
            return coroutineHost.StartCoroutine(enumerator);
        }
    }
}
