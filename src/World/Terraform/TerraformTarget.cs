using UnityEngine;
using IXNOREN.Entities;

namespace IXNOREN.World.Terraform
{
    /// <summary>
    /// What a terraform action works on: the mode, the aimed ground position, the entity acting,
    /// and the limits set by the tool in use. Limits stay 0 until SetContraints is called.
    /// </summary>
    public sealed class TerraformTarget
    {
        public TerraformMode Mode { get; private set; }

        public Entity Source { get; set; }

        /// <summary>
        /// False while nothing within range is aimed at; Position then holds the last aim.
        /// </summary>
        public bool HasPosition { get; private set; }

        public Vector3 Position { get; private set; }

        /// <summary>
        /// World units a flattened cell may lie above or below the center height.
        /// </summary>
        public float FlattenMaxDelta { get; private set; }

        /// <summary>
        /// World units the ground under a raise may span from its lowest to its highest cell.
        /// </summary>
        public float RaiseMaxDelta { get; private set; }

        /// <summary>
        /// World units one raise or lower moves the ground.
        /// </summary>
        public float RaiseLowerAmount { get; private set; }

        public void SetMode(TerraformMode mode)
        {
            Mode = mode;
        }

        public void SetContraints(float flattenMaxDelta, float raiseMaxDelta, float raiseLowerAmount)
        {
            FlattenMaxDelta = flattenMaxDelta;
            RaiseMaxDelta = raiseMaxDelta;
            RaiseLowerAmount = raiseLowerAmount;
        }

        public void SetPosition(Vector3 position)
        {
            Position = position;
            HasPosition = true;
        }

        public void ClearPosition()
        {
            HasPosition = false;
        }
    }
}
