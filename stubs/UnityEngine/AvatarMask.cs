// Stand-in for UnityEngine's AvatarMask: keeps the transform paths added to it; masks nothing, as nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AvatarMask : Object
    {
        private readonly List<string> TransformPaths = new List<string>();

        /// <summary>
        /// Adds the path of transform (the empty path: it is the root of the paths) and, when recursive, the paths
        /// of all its descendants ("child/grandchild").
        /// </summary>
        public void AddTransformPath(Transform transform, bool recursive = true)
        {
            TransformPaths.Add(string.Empty);
            if (recursive)
            {
                AddChildPaths(transform, string.Empty);
            }
        }

        private void AddChildPaths(Transform parent, string parentPath)
        {
            for (int i = 0; i < parent.childCount; ++i)
            {
                Transform child = parent.GetChild(i);
                string path = parentPath.Length == 0 ? child.name : parentPath + "/" + child.name;
                TransformPaths.Add(path);
                AddChildPaths(child, path);
            }
        }
    }
}
