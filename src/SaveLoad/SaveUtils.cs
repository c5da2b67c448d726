/*
 * Helpers that hand save code a typed, non-null section to fill. SafeSave passes the given section
 * through InstantiateSection, which type-checks an existing one with CastSection or creates a new
 * one. It then lets the saveable write into that section through OnSave and returns it so the
 * caller can store it.
 */
using System;
using MessagePack;
using MessagePack.Resolvers;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Rendering;

namespace IXNOREN.SaveLoad
{
    public static class SaveUtils
    {
        public static T CastSection<T>(ISaveSection section) where T : class, ISaveSection
        {
            if (section is not T t)
            {
                throw new InvalidCastException($"Failed to cast {section.GetType()} to {typeof(T).Name} during save/load.");
            }

            return t;
        }

        public static T InstantiateSection<T>(T section) where T : class, ISaveSection, new()
        {
            return section != null ? CastSection<T>(section) : new T();
        }
        
        public static T SafeSave<T>(T saveSection, ISaveable<T> saveable, int slot, string sceneId, SaveAction saveAction)
            where T : class, ISaveSection, new()
        {
            // Reassigning keeps the caller's existing section when one was passed, so OnSave fills
            // that object in place instead of a new one.
            saveSection = InstantiateSection(saveSection);
            saveable.OnSave(saveSection, slot, sceneId, saveAction);
            return saveSection;
        }
    }
}
