/*
 * Keeps one marker object on the character the player has locked onto. Start creates the marker
 * hidden and hands it to GuiManager as the player's combat target. Target-lock events reparent the
 * marker to the target's chest bone or to a fallback. A lock to the empty id, or destruction of
 * the entity in TargetEntityGuid, hides and detaches the marker.
 */
using System;
using IXNOREN.Entities;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.UI
{
    public sealed class CombatTargetMarker : IXNORENBehaviour
    {
        public GameObject TargetMarkerPrefab;
        
        private GameObject TargetMarkerInstance;
        private Guid TargetEntityGuid;

        private void Start()
        {
            Systems.Entities.Events.PlayerTargetLockEvent += OnPlayerTargetLock;
            Systems.Entities.Events.EntityDestroyedEvent += OnEntityDestroyed;
            
            // The marker is created once and reused for every target.
            TargetMarkerInstance = Instantiate(TargetMarkerPrefab);
            TargetMarkerInstance.SetActive(false);
            
            GuiManager.Instance.PlayerCombatTarget = TargetMarkerInstance.transform;
        }

        private void OnDestroy()
        {
            Systems.Entities.Events.PlayerTargetLockEvent -= OnPlayerTargetLock;
            Systems.Entities.Events.EntityDestroyedEvent -= OnEntityDestroyed;
            
            GuiManager.Instance.PlayerCombatTarget = null;
        }

        private void OnPlayerTargetLock(Guid targetEntityId)
        {
            // A lock onto a non-character entity with a non-empty id leaves the marker where it
            // was.
            if (Systems.Entities.GetEntity(targetEntityId) is CharacterEntity character)
                AttachTargetMarker(character);
            else if (targetEntityId == Guid.Empty)
                DisableTargetMarker();
        }

        private void OnEntityDestroyed(Entity entity, string sceneId)
        {
            if (entity.InstanceGuid != TargetEntityGuid)
                return;
            
            DisableTargetMarker();
        }

        private void AttachTargetMarker(CharacterEntity character)
        {
            TargetEntityGuid = character.InstanceGuid;

            var chest = character.Animator.GetCommonBoneTransform(HumanBodyBones.UpperChest);
            // Without an upper chest bone the rig root is used. With neither, the marker goes
            // under the character's parent, with its local height taken from the render bounds'
            // center y, or 1 when there are no bounds.
            if (chest == null && character.Animator.RigRoot != null)
                chest = character.Animator.RigRoot.transform;

            if (chest != null)
            {
                TargetMarkerInstance.transform.parent = chest;
                TargetMarkerInstance.transform.localPosition = Vector3.zero;
            }
            else
            {
                // fallback
                TargetMarkerInstance.transform.parent = character.transform.parent;
                var bounds = character.gameObject.GetEntireRenderBounds();
                if (bounds != null)
                    TargetMarkerInstance.transform.localPosition = new Vector3(0.0f, bounds.Value.center.y, 0.0f);
                else
                    TargetMarkerInstance.transform.localPosition = new Vector3(0.0f, 1.0f, 0.0f);
            }
            
            TargetMarkerInstance.SetActive(true);
        }

        private void DisableTargetMarker()
        {
            // Unparenting stops the marker from following the old target's bone and from being
            // destroyed along with that hierarchy.
            TargetEntityGuid = Guid.Empty;
            TargetMarkerInstance.transform.parent = null;
            TargetMarkerInstance.transform.position = Vector3.zero;
            TargetMarkerInstance.SetActive(false);
        }
    }
}
