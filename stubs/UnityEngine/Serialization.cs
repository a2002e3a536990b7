// Stand-in for the engine's serialization rules (which fields a scene and Instantiate keep) and for the
// way a scene assigns references: AutoFill gives unset references blank objects of their types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> roots = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(object), typeof(Transform) };

        static bool EngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

        /// <summary>Public fields and [SerializeField] ones of serializable types; every field of the engine's own types.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !roots.Contains(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (EngineType(t) ? !f.IsInitOnly : IsSerialized(f)) list.Add(f);
                }
            return cache[type] = list.ToArray();
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return SerializableType(f.FieldType);
        }

        internal static bool SerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (EngineType(t)) return true;
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !(t.IsGenericType);
        }
    }

    /// <summary>
    /// What a scene that assigns every reference would hold: a serialized, visible reference field
    /// left unset points at the scene's one object of a game class, or at the loaded asset of its
    /// type, or at a blank object named after the field (a child of the component's object).
    /// </summary>
    public static class AutoFill
    {
        static bool IsPrefabName(string n) { return n.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0; }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Component, HashSet<string>> leftUnset = new System.Runtime.CompilerServices.ConditionalWeakTable<Component, HashSet<string>>();

        /// <summary>A reference that the scene leaves empty, as a field left unset in the editor.</summary>
        public static void LeaveUnset(Component c, string field) { leftUnset.GetOrCreateValue(c).Add(field); }

        public static void Fill(Component c)
        {
            if (c is Transform || c.destroyed) return;
            foreach (FieldInfo f in SerializedFields.Fields(c.GetType()))
            {
                if (leftUnset.TryGetValue(c, out HashSet<string> unset) && unset.Contains(f.Name)) continue;
                if (f.DeclaringType.Namespace != null && f.DeclaringType.Namespace.StartsWith("UnityEngine")) continue;
                Type t = f.FieldType;
                object value = f.GetValue(c);
                // As the engine deserializes them: no null strings, lists, arrays or serializable classes.
                if (value == null && !typeof(Object).IsAssignableFrom(t))
                {
                    if (t == typeof(string)) f.SetValue(c, "");
                    else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                    else if (!t.IsAbstract && !t.IsInterface) f.SetValue(c, Activator.CreateInstance(t, true));
                    continue;
                }
                if (f.GetCustomAttribute<HideInInspector>() != null) continue;
                if (t.IsArray || !typeof(Object).IsAssignableFrom(t) || (value as Object) != null) continue;
                Object blank = Blank(t, f.Name, c);
                if (blank != null) f.SetValue(c, blank);
            }
        }

        static Object Blank(Type t, string name, Component owner)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return Runtime.Asset(t);
            if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
            {
                // An asset: a blank sprite, clip, material, font or mixer named after the field.
                Object asset = (Object)Activator.CreateInstance(t);
                asset.name = name;
                return asset;
            }
            if (typeof(Component).IsAssignableFrom(t) && !typeof(Transform).IsAssignableFrom(t))
            {
                // The object's own component of that type, as for coll, anim or sound.
                Component own = owner.gameObject.GetComponent(t);
                if (own != null) return own;
            }
            if (typeof(Component).IsAssignableFrom(t) && !StandIn(t))
            {
                // A game class: the one in the owner's own hierarchy, else the scene's one.
                Component mine = owner.transform.root.SelfAndDescendants().Select(x => x.gameObject.GetComponent(t)).FirstOrDefault(x => x != null);
                return mine ?? Runtime.Objects().SelectMany(g => g.components).FirstOrDefault(x => t.IsInstanceOfType(x));
            }
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
            {
                if (owner.gameObject.isAsset && t == typeof(GameObject) && IsPrefabName(name)) return null;
                GameObject g = new GameObject(name, IsPrefabName(name));
                if (!g.isAsset) g.transform.SetParent(owner.transform, false);
                if (t == typeof(GameObject)) { g.active = IsPrefabName(name); return g; }
                if (typeof(Transform).IsAssignableFrom(t)) return g.transform;
                return g.AddComponent(t);
            }
            return null;
        }

        /// <summary>The engine's and the outside services' types get a blank object; the game's own point at the scene's one.</summary>
        static bool StandIn(Type t) { return t.Assembly == typeof(AutoFill).Assembly; }
    }
}
