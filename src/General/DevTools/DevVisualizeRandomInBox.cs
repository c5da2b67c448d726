/*
 * Fills a collider with NumPoints copies of PointPrefab at random points, grouped under one Holder
 * child so they can be removed together. Visualize first clears the previous batch and then always
 * recreates Holder, leaving it empty when no collider exists. Start falls back to a collider on
 * this object when none is set.
 */
using IXNOREN.Utils;

namespace IXNOREN.General.DevTools {
    public sealed class DevVisualizeRandomInBox : UnityEngine.MonoBehaviour {
        public UnityEngine.Collider Collider;
        public int NumPoints = 100;
        public UnityEngine.GameObject PointPrefab;

        private UnityEngine.GameObject Holder;

        private void Start() {
            if (Collider == null) {
                Collider = GetComponent<UnityEngine.Collider>();
            }
        }

        private void Visualize() {
            Clear();

            Holder = new("Holder");
            Holder.transform.parent = transform;

            if (Collider == null) {
                return;
            }
            var rnd = new System.Random();
            for (int i = 0; i < NumPoints; ++i) {
                var point = MathUtils.RandomPointInCollider(rnd, Collider);
                var instance = Instantiate(PointPrefab, point, UnityEngine.Quaternion.identity);
                instance.transform.parent = Holder.transform;
                instance.SetActive(true);
            }
        }

        private void Clear() {
            if (Holder == null) {
                return;
            }

            DestroyImmediate(Holder);
            Holder = null;
        }
    }
}
