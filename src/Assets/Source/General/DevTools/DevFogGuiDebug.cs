/*
 * Holds an assignable UI Image; its OnEnable handler has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IXNOREN.Assets.Source.General.DevTools
{
    public sealed class DevFogGuiDebug : IXNORENBehaviour
    {
        public Image Image;

        private void OnEnable()
        {
        }
    }
}
