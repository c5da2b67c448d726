// Not part of Unity's API: the stand-in for Unity's asset loading. Unity keeps a project's assets
// (prefabs, materials, clips, input actions) in its own formats and builds them into the player;
// here they are plain data files, read when first asked for and then kept:
//   <name>.prefab        JSON: a GameObject tree (below)
//   <name>.mat           JSON: a Material {"shader": name, "floats": {}, "colors": {}, "textures": {}}
//   <name>.asset         JSON: any other asset {"$type": full type name, member: value, ...}
//   <name>.inputactions  the Input System's JSON (InputActionAsset.FromJson)
//   <name>.png, .jpg     a Texture2D; any other file a TextAsset.
// The files live in the output folder: Content/ holds the project's assets (Content/catalog.json
// lists the addressable ones for the Addressables stand-in) and Resources/ what Resources.Load finds.
//
// A prefab file:
//   {"name": "Door", "tag": "Untagged", "layer": 0, "active": true,
//    "position": [x, y, z], "rotation": [x, y, z] (Euler degrees), "scale": [x, y, z],
//    "size": [w, h] (a RectTransform's sizeDelta: the Transform becomes a RectTransform, and so do
//             those of the children),
//    "components": [{"$type": "Full.Type.Name", "enabled": true, member: value, ...}],
//    "children": [the same, nested, or {"prefab": "Gui/Slot.prefab", "name": ..., "active": ...,
//                 "position": ...}: a copy of another prefab file (a nested prefab)]}
// A value is read by its member's type: numbers, booleans, strings; enums by name ("A, B" for
// flags); Vector2/3/4, Quaternion (Euler [x, y, z] or [x, y, z, w]) and Color ([r, g, b(, a)]) as
// arrays; arrays, lists and sets as arrays; dictionaries as objects (keys read by the key type); a
// serializable class or struct as an object, whose "$type" names a derived class where the member's
// type is abstract or a base; an engine object as a reference: {"ref": "Child/Grandchild"} an object
// of this prefab ("" the root), {"asset": "Items/Stone.prefab"} a file of Content/, {"resource":
// "Materials/UI/IconButton"} what Resources.Load gives. A member whose type is a component takes that
// component of the object referred to (of a prefab's root); "component": "Full.Type.Name" beside the
// path takes the component of that type where the member's type does not tell (a UnityEvent's
// persistent call: its target and argument).
// Members are set as Unity and Odin deserialize them: on the game's classes public fields,
// [SerializeField] and [OdinSerialize] fields and auto-properties, private ones too; on the
// stand-ins' own classes any settable property or field. A member that the data names and that is
// not serialized is an error. Where the data leaves out a member Unity serializes, a string is "", an
// array or list is empty and a serializable class is a new one, as Unity gives them. Components are
// made with their constructors, as Unity makes them when it loads an asset; a prefab's objects are
// not part of the scene and get no messages: only its instances (Object.Instantiate) do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>
    /// Reads the asset files, each once.
    /// </summary>
    public static class AssetFiles
    {
        private const int MaxDefaultDepth = 7;

        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> TypesByName = new Dictionary<string, Type>();

        /// <summary>
        /// The folder of the project's assets.
        /// </summary>
        public static string ContentRoot => Path.Combine(AppContext.BaseDirectory, "Content");

        /// <summary>
        /// The asset in the file at path (relative to Content/), or null when there is none of type T.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            return LoadFile(Path.Combine(ContentRoot, path)) as T;
        }

        /// <summary>
        /// The type of asset a file holds, told by its extension; null for an .asset file, whose data
        /// names it.
        /// </summary>
        internal static Type AssetTypeOf(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab":
                    return typeof(GameObject);
                case ".mat":
                    return typeof(Material);
                case ".inputactions":
                    return typeof(InputActionAsset);
                case ".png":
                case ".jpg":
                case ".jpeg":
                    return typeof(Texture2D);
                case ".asset":
                    return null;
                default:
                    return typeof(TextAsset);
            }
        }

        internal static Object LoadFile(string file)
        {
            file = Path.GetFullPath(file);
            if (Loaded.TryGetValue(file, out Object cached) && cached != null)
            {
                return cached;
            }
            if (!File.Exists(file))
            {
                return null;
            }
            Object asset;
            Type type = AssetTypeOf(file);
            if (type == typeof(GameObject))
            {
                return new PrefabReader(file).Read();
            }
            if (type == typeof(Texture2D))
            {
                var texture = new Texture2D(2, 2);
                if (!texture.LoadImage(File.ReadAllBytes(file)))
                {
                    return null;
                }
                asset = texture;
            }
            else if (type == typeof(TextAsset))
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if (type == typeof(InputActionAsset))
            {
                asset = InputActionAsset.FromJson(File.ReadAllText(file));
            }
            else
            {
                asset = new PrefabReader(file).ReadAsset(type);
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            Loaded[file] = asset;
            return asset;
        }

        internal static void Clear()
        {
            Loaded.Clear();
        }

        /// <summary>
        /// A type by its full name ("Namespace.Outer+Nested"), in the loaded assemblies or those they
        /// reference.
        /// </summary>
        private static Type FindType(string fullName)
        {
            if (TypesByName.TryGetValue(fullName, out Type known))
            {
                return known;
            }
            Type found = AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(fullName)).FirstOrDefault(type => type != null);
            if (found == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().ToArray())
                {
                    foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                    {
                        found = found ?? Assembly.Load(reference).GetType(fullName);
                    }
                }
            }
            if (found == null)
            {
                throw new InvalidDataException($"No type named '{fullName}'.");
            }
            return TypesByName[fullName] = found;
        }

        /// <summary>
        /// Builds one file's asset: a prefab's objects and components first, then their members, so a
        /// reference can reach any object of the prefab.
        /// </summary>
        private sealed class PrefabReader
        {
            private readonly string File;
            private readonly List<(object Target, JObject Data)> Pending = new List<(object, JObject)>();
            private GameObject Root;

            public PrefabReader(string file)
            {
                File = file;
            }

            public GameObject Read()
            {
                JObject data = Parse();
                Root = EngineLoop.CreatePrefab((string)data["name"] ?? Path.GetFileNameWithoutExtension(File));
                Loaded[File] = Root;
                try
                {
                    Build(Root, data);
                    foreach ((object target, JObject members) in Pending)
                    {
                        SetMembers(target, members);
                    }
                }
                catch (Exception exception)
                {
                    Loaded.Remove(File);
                    Object.DestroyNow(Root);
                    throw new InvalidDataException($"{File}: {exception.Message}", exception);
                }
                return Root;
            }

            public Object ReadAsset(Type type)
            {
                JObject data = Parse();
                try
                {
                    if (type == typeof(Material))
                    {
                        return ReadMaterial(data);
                    }
                    return (Object)ReadObject(data, typeof(Object));
                }
                catch (Exception exception)
                {
                    throw new InvalidDataException($"{File}: {exception.Message}", exception);
                }
            }

            private JObject Parse()
            {
                return JObject.Parse(System.IO.File.ReadAllText(File));
            }

            private void Build(GameObject gameObject, JObject data)
            {
                gameObject.tag = (string)data["tag"] ?? gameObject.tag;
                gameObject.layer = (int?)data["layer"] ?? gameObject.layer;
                gameObject.SetActiveSilently((bool?)data["active"] ?? gameObject.activeSelf);
                if (data["size"] != null)
                {
                    ((RectTransform)gameObject.AddComponentSilently(typeof(RectTransform))).sizeDelta = (Vector2)ReadValue(data["size"], typeof(Vector2));
                }
                Transform transform = gameObject.transform;
                transform.localPosition = data["position"] != null ? (Vector3)ReadValue(data["position"], typeof(Vector3)) : transform.localPosition;
                transform.localRotation = data["rotation"] != null ? (Quaternion)ReadValue(data["rotation"], typeof(Quaternion)) : transform.localRotation;
                transform.localScale = data["scale"] != null ? (Vector3)ReadValue(data["scale"], typeof(Vector3)) : transform.localScale;

                var claimed = new HashSet<Component>();
                foreach (JObject componentData in data["components"] ?? new JArray())
                {
                    Type type = FindType((string)componentData["$type"]);
                    Component component = gameObject.ComponentList.FirstOrDefault(c => c.GetType() == type && !claimed.Contains(c))
                        ?? gameObject.AddComponentSilently(type)
                        ?? throw new InvalidDataException($"'{type}' is not a component.");
                    claimed.Add(component);
                    FillDefaults(component, 0);
                    Pending.Add((component, componentData));
                }
                foreach (JObject childData in data["children"] ?? new JArray())
                {
                    GameObject child;
                    if (childData["prefab"] != null)
                    {
                        var prefab = (GameObject)LoadFile(Path.Combine(ContentRoot, (string)childData["prefab"]));
                        child = (GameObject)ObjectCloner.Clone(prefab, transform, null, Quaternion.identity);
                        child.name = (string)childData["name"] ?? prefab.name;
                        Build(child, new JObject(childData.Properties().Where(p => p.Name != "prefab" && p.Name != "name")));
                        continue;
                    }
                    child = new GameObject(transform is RectTransform || childData["size"] != null ? typeof(RectTransform) : typeof(Transform), (string)childData["name"] ?? "GameObject");
                    child.transform.AttachSilently(transform);
                    Build(child, childData);
                }
            }

            private Material ReadMaterial(JObject data)
            {
                var material = new Material(Shader.Find((string)data["shader"] ?? "Standard"));
                foreach (JProperty property in ((JObject)data["floats"] ?? new JObject()).Properties())
                {
                    material.SetFloat(property.Name, (float)property.Value);
                }
                foreach (JProperty property in ((JObject)data["colors"] ?? new JObject()).Properties())
                {
                    material.SetColor(property.Name, (Color)ReadValue(property.Value, typeof(Color)));
                }
                foreach (JProperty property in ((JObject)data["textures"] ?? new JObject()).Properties())
                {
                    material.SetTexture(property.Name, (Texture)ReadValue(property.Value, typeof(Texture)));
                }
                return material;
            }

            private void SetMembers(object target, JObject data)
            {
                foreach (JProperty property in data.Properties())
                {
                    if (property.Name == "$type")
                    {
                        continue;
                    }
                    if (property.Name == "enabled" && target is Behaviour behaviour)
                    {
                        behaviour.EnabledSilently = (bool)property.Value;
                        continue;
                    }
                    Member(target.GetType(), property.Name).Set(target, property.Value, this);
                }
            }

            /// <summary>
            /// A value of the type from its data.
            /// </summary>
            public object ReadValue(JToken token, Type type)
            {
                if (token == null || token.Type == JTokenType.Null)
                {
                    return type.IsValueType ? Activator.CreateInstance(type) : null;
                }
                if (type == typeof(string))
                {
                    return (string)token;
                }
                if (type.IsEnum)
                {
                    return token.Type == JTokenType.String ? Enum.Parse(type, (string)token) : Enum.ToObject(type, (long)token);
                }
                if (type.IsPrimitive || type == typeof(decimal))
                {
                    return token.ToObject(type);
                }
                if (token is JArray vector && (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Quaternion) || type == typeof(Color)))
                {
                    float[] v = vector.Select(x => (float)x).ToArray();
                    float At(int i, float otherwise) => i < v.Length ? v[i] : otherwise;
                    if (type == typeof(Vector2))
                    {
                        return new Vector2(At(0, 0f), At(1, 0f));
                    }
                    if (type == typeof(Vector3))
                    {
                        return new Vector3(At(0, 0f), At(1, 0f), At(2, 0f));
                    }
                    if (type == typeof(Vector4))
                    {
                        return new Vector4(At(0, 0f), At(1, 0f), At(2, 0f), At(3, 0f));
                    }
                    if (type == typeof(Color))
                    {
                        return new Color(At(0, 0f), At(1, 0f), At(2, 0f), At(3, 1f));
                    }
                    return v.Length == 4 ? new Quaternion(v[0], v[1], v[2], v[3]) : Quaternion.Euler(At(0, 0f), At(1, 0f), At(2, 0f));
                }
                if (typeof(Object).IsAssignableFrom(type) && !(token is JObject withType && withType["$type"] != null))
                {
                    return ReadReference((JObject)token, type);
                }
                if (type.IsArray)
                {
                    Type elementType = type.GetElementType();
                    JToken[] items = token.ToArray();
                    Array array = Array.CreateInstance(elementType, items.Length);
                    for (int i = 0; i < items.Length; ++i)
                    {
                        array.SetValue(ReadValue(items[i], elementType), i);
                    }
                    return array;
                }
                Type dictionary = GenericInterface(type, typeof(IDictionary<,>));
                if (dictionary != null)
                {
                    var result = (IDictionary)ObjectCloner.CreateInstance(type);
                    Type[] arguments = dictionary.GetGenericArguments();
                    foreach (JProperty entry in ((JObject)token).Properties())
                    {
                        result[ReadValue(new JValue(entry.Name), arguments[0])] = ReadValue(entry.Value, arguments[1]);
                    }
                    return result;
                }
                Type collection = GenericInterface(type, typeof(ICollection<>));
                if (collection != null)
                {
                    object result = ObjectCloner.CreateInstance(type);
                    Type elementType = collection.GetGenericArguments()[0];
                    MethodInfo add = collection.GetMethod("Add");
                    foreach (JToken item in token)
                    {
                        add.Invoke(result, new[] { ReadValue(item, elementType) });
                    }
                    return result;
                }
                return ReadObject((JObject)token, type);
            }

            /// <summary>
            /// A serializable object (or an asset's engine object) from its members, of the type its
            /// "$type" names when it has one.
            /// </summary>
            private object ReadObject(JObject data, Type type)
            {
                if (data["$type"] != null)
                {
                    Type named = FindType((string)data["$type"]);
                    if (!type.IsAssignableFrom(named))
                    {
                        throw new InvalidDataException($"'{named}' is not a {type}.");
                    }
                    type = named;
                }
                object instance = ObjectCloner.CreateInstance(type);
                FillDefaults(instance, 1);
                SetMembers(instance, data);
                return instance;
            }

            private object ReadReference(JObject data, Type type)
            {
                Object target;
                if (data["ref"] != null)
                {
                    string path = (string)data["ref"];
                    Transform found = path.Length == 0 ? Root?.transform : Root?.transform.Find(path);
                    target = found != null ? found.gameObject : throw new InvalidDataException($"No object '{path}' in the prefab.");
                }
                else if (data["asset"] != null)
                {
                    target = LoadFile(Path.Combine(ContentRoot, (string)data["asset"])) ?? throw new InvalidDataException($"No asset file '{data["asset"]}'.");
                }
                else if (data["resource"] != null)
                {
                    target = Resources.Load((string)data["resource"]) ?? throw new InvalidDataException($"No resource '{data["resource"]}'.");
                }
                else
                {
                    throw new InvalidDataException($"A reference needs \"ref\", \"asset\" or \"resource\": {data}");
                }
                if (target is GameObject gameObject && (typeof(Component).IsAssignableFrom(type) || data["component"] != null))
                {
                    target = gameObject.GetComponent(data["component"] != null ? FindType((string)data["component"]) : type);
                }
                if (!type.IsInstanceOfType(target))
                {
                    throw new InvalidDataException($"The reference {data.ToString(Newtonsoft.Json.Formatting.None)} is no {type}.");
                }
                return target;
            }
        }

        /// <summary>
        /// The interface made from the generic definition that the type implements, if any.
        /// </summary>
        private static Type GenericInterface(Type type, Type definition)
        {
            return type.GetInterfaces().Concat(new[] { type }).FirstOrDefault(face => face.IsGenericType && face.GetGenericTypeDefinition() == definition);
        }

        /// <summary>
        /// Gives the members Unity serializes what Unity gives them when the data leaves them out: a
        /// string "", an array or list an empty one, a serializable class a new one.
        /// </summary>
        private static void FillDefaults(object target, int depth)
        {
            Type type = target.GetType();
            if (depth > MaxDefaultDepth || ObjectCloner.IsStandIn(type))
            {
                return;
            }
            foreach (FieldInfo field in ObjectCloner.SerializedFields(type))
            {
                if (field.GetValue(target) != null || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                {
                    continue;
                }
                Type fieldType = field.FieldType;
                object value = null;
                if (fieldType == typeof(string))
                {
                    value = string.Empty;
                }
                else if (fieldType.IsArray && fieldType.GetArrayRank() == 1)
                {
                    value = Array.CreateInstance(fieldType.GetElementType(), 0);
                }
                else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    value = Activator.CreateInstance(fieldType);
                }
                else if (fieldType.IsClass && !fieldType.IsAbstract && !typeof(Object).IsAssignableFrom(fieldType) && fieldType.IsDefined(typeof(SerializableAttribute), false) && !fieldType.IsGenericType && fieldType.Assembly != typeof(object).Assembly)
                {
                    value = ObjectCloner.CreateInstance(fieldType);
                    FillDefaults(value, depth + 1);
                }
                if (value != null)
                {
                    field.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// The member of a type that data names: a serialized field or auto-property of the game's
        /// classes; any settable property or field of a stand-in's.
        /// </summary>
        private static MemberSetter Member(Type type, string name)
        {
            if (ObjectCloner.IsStandIn(type))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                PropertyInfo property = type.GetProperty(name, flags);
                if (property != null && property.SetMethod != null)
                {
                    return new MemberSetter(property.PropertyType, (target, value) => property.SetValue(target, value));
                }
                for (Type current = type; current != null; current = current.BaseType)
                {
                    FieldInfo field = current.GetField(name, flags | BindingFlags.DeclaredOnly) ?? current.GetField($"<{name}>k__BackingField", flags | BindingFlags.DeclaredOnly);
                    if (field != null)
                    {
                        return new MemberSetter(field.FieldType, field.SetValue);
                    }
                }
            }
            else
            {
                FieldInfo field = ObjectCloner.SerializedFields(type).FirstOrDefault(f => f.Name == name || f.Name == $"<{name}>k__BackingField");
                if (field != null)
                {
                    return new MemberSetter(field.FieldType, field.SetValue);
                }
            }
            throw new InvalidDataException($"'{type}' has no serialized member '{name}'.");
        }

        private sealed class MemberSetter
        {
            private readonly Type Type;
            private readonly Action<object, object> Setter;

            public MemberSetter(Type type, Action<object, object> setter)
            {
                Type = type;
                Setter = setter;
            }

            public void Set(object target, JToken value, PrefabReader reader)
            {
                Setter(target, reader.ReadValue(value, Type));
            }
        }
    }
}
