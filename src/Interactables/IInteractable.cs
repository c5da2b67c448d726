/*
 * Contract for things an entity or the player can interact with: hover and proximity enter and
 * exit hooks, hover text and outline color for display, availability checks, and OnInteract, which
 * returns a bool.
 */
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Items;

namespace IXNOREN.Interactables
{
    public interface IInteractable
    {
        public bool AllowProximityInteraction();
        public string GetHoverText();
        public Color GetOutlineColor();
        public bool IsInteractable();
        public bool OnInteract(Entity who, bool isPlayer);
        public void OnInteractHoverEnter();
        public void OnInteractHoverExit();
        public void OnInteractProximityEnter();
        public void OnInteractProximityExit();
    }
}
