/*
 * Entity categories: background, interactable, resource or character.
 */
using UnityEngine;

namespace IXNOREN.Entities
{
    public enum EntityType
    {
        Background,
        Interactable,
        Resource,
        Character,
    }
}
