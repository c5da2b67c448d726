// Stand-in for UnityEngine's Shader: a shader named by the caller, stable property ids per name, and the
// global values set (kept, read by nothing). Compiles and draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// No shader assets exist here, so Find gives one shader object per name asked for.
    /// </summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> PropertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> ShadersByName = new Dictionary<string, Shader>();
        private static readonly Dictionary<int, object> GlobalValues = new Dictionary<int, object>();

        private Shader(string shaderName)
        {
            name = shaderName;
        }

        /// <summary>The shader of that name; the same object each time the name is asked for.</summary>
        public static Shader Find(string name)
        {
            lock (ShadersByName)
            {
                if (!ShadersByName.TryGetValue(name, out Shader shader))
                {
                    shader = new Shader(name);
                    ShadersByName[name] = shader;
                }
                return shader;
            }
        }

        /// <summary>The id of a property name: the same for the same name for as long as the program runs.</summary>
        public static int PropertyToID(string name)
        {
            lock (PropertyIds)
            {
                if (!PropertyIds.TryGetValue(name, out int id))
                {
                    id = PropertyIds.Count + 1;
                    PropertyIds[name] = id;
                }
                return id;
            }
        }

        public static void SetGlobalFloat(string name, float value) => SetGlobalFloat(PropertyToID(name), value);
        public static void SetGlobalFloat(int nameID, float value) => SetGlobal(nameID, value);
        public static void SetGlobalVector(string name, Vector4 value) => SetGlobalVector(PropertyToID(name), value);
        public static void SetGlobalVector(int nameID, Vector4 value) => SetGlobal(nameID, value);
        public static void SetGlobalMatrix(int nameID, Matrix4x4 value) => SetGlobal(nameID, value);

        private static void SetGlobal(int nameID, object value)
        {
            lock (GlobalValues)
            {
                GlobalValues[nameID] = value;
            }
        }
    }
}
