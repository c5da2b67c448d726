using UnityEngine;

namespace IXNOREN.UI
{
    /// <summary>
    /// Base for action bars: a row of icon buttons laid out by the grid below this object.
    /// </summary>
    public class ActionBarController : IXNORENBehaviour
    {
        public GuiIconButtonGrid ButtonGrid { get; private set; }

        protected virtual void Start()
        {
            ButtonGrid = gameObject.GetComponentInChildren<GuiIconButtonGrid>(true);
        }
    }
}
