/*
 * Caches GuiView objects by string id and creates them on first request. Creating a view also
 * queues a get command and an insert command for its id on the database command pool. The get
 * command's completion callback is set to view.OnLoad. The new view is returned right after the
 * queueing and is not made to wait for either command.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Database;

namespace IXNOREN.UI
{
    public sealed class ViewManager
    {
        Dictionary<string, GuiView> ViewMap = new Dictionary<string, GuiView>();

        public GuiView GetView(PredefinedView predefinedView)
        {
            // The enum member name becomes the id, so predefined views share one map with string
            // ids.
            return GetView($"{predefinedView}");
        }

        public GuiView GetOrCreateView(PredefinedView predefinedView, params GuiResourceType[] allowedResourceTypes)
        {
            return GetOrCreateView($"{predefinedView}", allowedResourceTypes);
        }

        public GuiView GetView(string viewId)
        {
            if (ViewMap.ContainsKey(viewId))
            {
                return ViewMap[viewId];
            }

            return null;
        }

        public GuiView GetOrCreateView(string viewId, params GuiResourceType[] allowedResourceTypes)
        {
            GuiView view = GetView(viewId);
            if (view != null)
            {
                return view;
            }

            if (string.IsNullOrEmpty(viewId))
            {
                // Each call with an empty id creates a separate view under a fresh GUID.
                viewId = Guid.NewGuid().ToString();
            }

            view = new GuiView(viewId, allowedResourceTypes);
            // Stored before the commands are queued, so a later request for the same id returns
            // this instance and queues nothing more.
            ViewMap[viewId] = view;

            GetGuiViewCommand getGuiViewCommand = new GetGuiViewCommand(viewId);
            InsertGuiViewCommand insertGuiViewCommand = new InsertGuiViewCommand(viewId);

            getGuiViewCommand.OnCompletedCallback = view.OnLoad;
            // Both commands are queued in one call, with the get command first.
            GameManager.Instance.Database.CommandPool.EnqueueCommands(
                getGuiViewCommand,
                insertGuiViewCommand);

            return view;
        }

        public bool GetViewResource(Func<GuiView, bool> comparer, out IGuiResource foundResource)
        {
            foundResource = null;

            // Returns the Resource of the first view the comparer accepts, in dictionary order;
            // true is returned even when that Resource is null.
            foreach (GuiView view in ViewMap.Values)
            {
                if (comparer.Invoke(view))
                {
                    foundResource = view.Resource;
                    return true;
                }
            }

            return false;
        }
    }
}
