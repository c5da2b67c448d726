/*
 * Marks its GameObject as the GUI root; on the first frame the scene reports ready, it calls
 * RegisterEvents once on every GuiBehaviour beneath it.
 */
using System.Collections.Concurrent;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace IXNOREN.UI
{
    public sealed class GuiRoot : GuiBehaviour
    {
        bool HasRunOnce;

        private void Awake()
        {
            GuiManager.Instance.Root = gameObject;
        }

        void Update()
        {
            // SceneReady is polled every frame until it returns true; HasRunOnce then stops any
            // repeat.
            if (!HasRunOnce && SceneReady())
            {
                HasRunOnce = true;
                RegisterAllEvents();
            }
        }

        void RegisterAllEvents()
        {
            // Passing true includes inactive children. The list also includes this GuiRoot,
            // because it is a GuiBehaviour on the same object.
            GuiBehaviour[] all = gameObject.GetComponentsInChildren<GuiBehaviour>(true);
            foreach (GuiBehaviour behaviour in all)
            {
                behaviour.RegisterEvents();
            }
        }
    }
}
