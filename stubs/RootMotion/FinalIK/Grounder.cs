// Stand-in for Final IK's Grounder: the base of the grounding components, with its solver, weight and the
// callback after each IK pass. No IK pass runs here, so OnPostIK is kept and not called.
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>
    /// Grounder settings, as set.
    /// </summary>
    public abstract class Grounder : MonoBehaviour
    {
        public delegate void GrounderDelegate();

        public float weight = 1f;

        public Grounding solver = new Grounding();

        public GrounderDelegate OnPostIK;
    }
}
