/*
 * Makes a weapon drive terrain editing for the player. Arming applies this item's limits to the
 * player's terraform target, and each swing start performs one terraform action on it.
 */
using Animancer;
using MessagePack;
using UnityEngine;
using IXNOREN.Animation;
using IXNOREN.Audio;
using IXNOREN.Database.Models;
using IXNOREN.Entities;
using IXNOREN.UI;
using IXNOREN.Utils;
using IXNOREN.World;

namespace IXNOREN.Items
{
    public class TerraformItem : WeaponItem
    {
        public float              FlattenMaxDelta   = 1.0f;
        public float              RaiseMaxDelta     = 5.0f;
        public float              RaiseLowerAmount  = 1.0f;

        public override WeaponSecondaryMode SecondaryMode
        {
            get
            {
                return WeaponSecondaryMode.Terraform;
            }
        }

        protected override void OnArmed()
        {
            // The base call sets IsArmed and raises the armed events before the terraform
            // constraints are applied.
            base.OnArmed();

            if(IsPlayer)
            {
                Systems.Terraform.PlayerTarget.SetContraints(FlattenMaxDelta, RaiseMaxDelta, RaiseLowerAmount);

                // Lower is set only when no mode is chosen, so a mode the player picked survives
                // re-arming.
                if(Systems.Terraform.PlayerTarget.Mode == IXNOREN.World.Terraform.TerraformMode.None)
                {
                    Systems.Terraform.PlayerTarget.SetMode(IXNOREN.World.Terraform.TerraformMode.Lower);
                }
            }
        }

        protected override void OnSwingStart()
        {
            base.OnSwingStart();

            // invoke terraform action on swing start
            if(IsPlayer)
            {
                Systems.Terraform.OnTerraformAction(Systems.Terraform.PlayerTarget);
            }
        }
    }
}
