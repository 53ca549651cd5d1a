// A plain stand-in for the Unity engine, which is not part of this project: only the members that
// the framework calls, so that it builds and runs outside Unity.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine {
    public static class Debug {
        public static void Log(object message)        => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message)   => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e)  => Console.Error.WriteLine("Exception: " + e);
    }

    /// <summary>
    /// Serializes public fields only, as Unity does; properties are left out.
    /// </summary>
    public static class JsonUtility {
        private static readonly JsonSerializerOptions options = new() {
            IncludeFields    = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver {
                Modifiers = { DropProperties }
            }
        };

        private static void DropProperties(JsonTypeInfo typeInfo) {
            for (var i = typeInfo.Properties.Count - 1; i >= 0; i--) {
                if (typeInfo.Properties[i].AttributeProvider is PropertyInfo)
                    typeInfo.Properties.RemoveAt(i);
            }
        }

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    public class Object {
        private bool destroyed;

        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null) && !obj.destroyed;

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) {
            if (!ReferenceEquals(obj, null))
                obj.destroyed = true;
        }
    }

    public class Texture2D : Object { }

    public class Sprite : Object {
        public Texture2D texture;
    }
}
