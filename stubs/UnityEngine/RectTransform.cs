// Stand-in for UnityEngine's RectTransform: keeps its size (its anchors taken as one point, the default, so the
// size is sizeDelta) around a centred pivot. Lays out nothing.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public Vector2 sizeDelta { get; set; }

        /// <summary>The rectangle in its own space: the size, around the pivot at its centre.</summary>
        public Rect rect => new Rect(-0.5f * sizeDelta.x, -0.5f * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }
    }
}
