/*
 * Spawns message boxes from a prefab that is loaded from Resources and cached in a static field.
 * Each box gets its title and message, is parented under a given object or the GUI manager's
 * canvas, and is placed at a position that defaults to the screen centre. Each instance gets a
 * unique GUID-based id, which also becomes its GameObject name.
 */
using System;
using Sirenix.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using IXNOREN.Input;

namespace IXNOREN.UI
{
    /**
     * Basic message box that handles varying dimensions and text lengths.
     */
    public class MessageBox : GuiScreenBehaviour
    {
        private const string MessageBoxPrefabPath = "Prefabs/UI/MessageBox";

        private static GameObject MessageBoxPrefab = null;

        private string _id = null;
        /// <summary>
        /// Odin serializes these references in place of Unity's serializer; only Title and Message
        /// are written by this class.
        /// </summary>
        [NonSerialized, OdinSerialize]
        protected RawImage Border = null;
        [NonSerialized, OdinSerialize]
        protected RawImage Background = null;
        [NonSerialized, OdinSerialize]
        protected TextMeshProUGUI Title = null;
        [NonSerialized, OdinSerialize]
        protected TextMeshProUGUI Message = null;

        public override string Id
        { 
            get
            {
                // The id is generated on first read and kept, so it stays the same as the
                // GameObject name set in Create.
                if (string.IsNullOrEmpty(_id) == true)
                {
                    _id = $"MessageBox_{Guid.NewGuid()}";
                }
                
                return _id; 
            }
        }

        public override InputMode InputOverride => InputMode.Menu;

        public override string Hotkey => null;

        public static MessageBox Create(string title, string message, GameObject parent = null)
        {
            // Screen.width is an int, so the halving is integer division: a width of 1921 gives
            // 960.
            float x = Screen.width / 2;
            float y = Screen.height / 2;

            return Create(title, message, x, y, parent);
        }

        public static MessageBox Create(string title, string message, float x, float y, GameObject parent = null)
        {
            if (MessageBoxPrefab == null)
            {
                MessageBoxPrefab = Resources.Load<GameObject>(MessageBoxPrefabPath);
            }

            // If the prefab fails to load, the cache stays null, so the next Create tries to load
            // it again.
            if (MessageBoxPrefab == null)
            {
                return null;
            }

            // Create and set properties
            GameObject prefab = Instantiate(MessageBoxPrefab);
            MessageBox messageBox = prefab.GetComponent<MessageBox>();
            RectTransform messageBoxRectTransform = prefab.GetComponent<RectTransform>();
            
            prefab.name = messageBox.Id;
            messageBox.Title.text = title;
            messageBox.Message.text = message;

            // Parent to requested parent, otherwise use the Canvas gameobject we have in our Gui Manager
            parent = parent ?? GuiManager.Instance.FindCanvas()?.gameObject;

            // Parenting happens before positioning, and SetPositionAndRotation sets the world
            // pose, so the parent's transform does not shift the final position.
            if (parent != null)
            {
                messageBoxRectTransform.SetParent(parent.transform);
            }
            else
            {
                // The box is still returned, but without a parent.
                Logger.Error($"Failed to find parent for message box. Message may not be visible. Message is: {message}");
            }

            // Position
            messageBoxRectTransform.SetPositionAndRotation(new Vector3(x, y, 0), Quaternion.identity);

            return messageBox;
        }
    }
}
