// Stand-in for Unity's serialization: which fields Unity serializes, their never-null defaults on objects the
// engine creates, the copy that Instantiate makes, and JsonUtility (the JSON itself by Newtonsoft.Json).
// Not Unity's code; written from what the game's scripts rely on.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serialized
    {
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> fields = new ConcurrentDictionary<Type, FieldInfo[]>();

        // Public or [SerializeField] fields, not static, const, readonly or [NonSerialized], of a type Unity serializes.
        public static FieldInfo[] Fields(Type type)
        {
            return fields.GetOrAdd(type, t =>
            {
                List<FieldInfo> found = new List<FieldInfo>();
                for (Type level = t; level != null && level != typeof(object); level = level.BaseType)
                {
                    found.InsertRange(0, level
                        .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0
                            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            && IsSerializable(f.FieldType, true)));
                }
                return found.ToArray();
            });
        }

        private static bool IsSerializable(Type type, bool collection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }

            if (type.IsArray)
            {
                return collection && type.GetArrayRank() == 1 && IsSerializable(type.GetElementType(), false);
            }

            if (IsList(type))
            {
                return collection && IsSerializable(type.GetGenericArguments()[0], false);
            }

            return (type.Attributes & TypeAttributes.Serializable) != 0
                && !type.IsAbstract
                && !typeof(Delegate).IsAssignableFrom(type)
                && type.Assembly != typeof(object).Assembly
                && (!type.IsGenericType || typeof(UnityEventBase).IsAssignableFrom(type));
        }

        private static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        private static bool IsData(Type type) => !type.IsValueType && type != typeof(string) && !type.IsArray && !IsList(type) && !typeof(Object).IsAssignableFrom(type);

        private static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        // What the engine creates never holds a null string, array, list or serializable class.
        public static void FillDefaults(object target, int depth = 0)
        {
            if (depth > 7)
            {
                return;
            }

            foreach (FieldInfo field in Fields(target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (value is null)
                {
                    if (type == typeof(string))
                    {
                        value = "";
                    }
                    else if (type.IsArray)
                    {
                        value = Array.CreateInstance(type.GetElementType(), 0);
                    }
                    else if (IsList(type) || IsData(type))
                    {
                        value = New(type);
                    }
                    else
                    {
                        continue;
                    }
                    field.SetValue(target, value);
                }

                if (IsData(type))
                {
                    FillDefaults(value, depth + 1);
                }
            }
        }

        public static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in Fields(from.GetType()))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object reference:
                    return map.TryGetValue(reference, out Object copy) ? copy : reference;
                case string _:
                    return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list when IsList(value.GetType()):
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map));
                    }
                    return newList;
                case UnityEventBase unityEvent:
                    UnityEventBase newEvent = (UnityEventBase)Activator.CreateInstance(value.GetType(), true);
                    foreach (Delegate listener in unityEvent.listeners)
                    {
                        newEvent.listeners.Add(listener.Target is Object target && map.TryGetValue(target, out Object newTarget)
                            ? Delegate.CreateDelegate(listener.GetType(), newTarget, listener.Method)
                            : listener);
                    }
                    return newEvent;
            }

            if (value.GetType().IsValueType)
            {
                return value;
            }

            object data = New(value.GetType());
            CopyFields(value, data, map);
            return data;
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new UnityContractResolver() };

        /// <summary>
        /// Unity's JsonUtility also has a ToJson overload with a prettyPrint flag; this stub has
        /// only the compact form.
        /// </summary>
        public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, settings);

        /// <summary>
        /// Newtonsoft also reads a top-level JSON array or plain value here, and tries to build a
        /// MonoBehaviour or ScriptableObject type. Unity's JsonUtility needs an object at the top
        /// and throws for those engine types, which it only fills through FromJsonOverwrite.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        // Unity's field rules; UnityEngine.Object references are left out; a class without a parameterless
        // constructor is created uninitialised.
        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Serialized.Fields(objectType).Where(f => !RefersToObjects(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            private static bool RefersToObjects(Type type)
            {
                Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : type;
                return typeof(Object).IsAssignableFrom(element);
            }
        }
    }
}
