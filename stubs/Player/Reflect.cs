// Host part of the program (stubs/Player), a stand-in for the Unity player, not the game's code: the
// reflection the host needs to wire the scene from names (as a scene file does) and to call a method from a
// command (as a button wired in a prefab does).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace PlayerHost
{
    static class Reflect
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The generic forms are the ones the game's code calls, so the engine stand-in has them.
        static readonly MethodInfo AddGeneric = typeof(GameObject).GetMethods()
            .First(m => m.Name == "AddComponent" && m.IsGenericMethodDefinition && m.GetParameters().Length == 0);
        static readonly MethodInfo GetGeneric = typeof(GameObject).GetMethods()
            .First(m => m.Name == "GetComponent" && m.IsGenericMethodDefinition && m.GetParameters().Length == 0);

        public static Component AddComponent(GameObject go, Type type)
        {
            return (Component)Invoke(AddGeneric.MakeGenericMethod(type), go, null);
        }

        public static Component GetComponent(GameObject go, Type type)
        {
            return (Component)Invoke(GetGeneric.MakeGenericMethod(type), go, null);
        }

        public static object Invoke(MethodBase method, object target, object[] args)
        {
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }

        /// <summary>
        /// A setter for a field or a writable property of any access, looked up the base chain; "a.b" is member b
        /// of the object that field a holds (a [Serializable] class, as a scene file nests its values).
        /// </summary>
        public static Action<object> Setter(object target, string member, out Type type)
        {
            int dot = member.IndexOf('.');
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(dot < 0 ? member : member.Substring(0, dot), AnyInstance);
                if (f != null && dot > 0) return Setter(f.GetValue(target), member.Substring(dot + 1), out type);
                if (f != null) { type = f.FieldType; return v => f.SetValue(target, v); }
                PropertyInfo p = t.GetProperty(member, AnyInstance);
                if (p != null && p.GetSetMethod(true) != null) { type = p.PropertyType; return v => p.SetValue(target, v); }
            }
            type = null;
            return null;
        }

        /// <summary>Text to a parameter type: string, bool, the numbers, enums by name. Throws FormatException.</summary>
        public static object Convert(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.IsEnum)
            {
                object value;
                if (Enum.TryParse(type, text, true, out value)) return value;
                throw new FormatException("'" + text + "' is not a " + type.Name);
            }
            if (type == typeof(bool))
            {
                if (text == "1") return true;
                if (text == "0") return false;
                return bool.Parse(text);
            }
            if (type.IsPrimitive || type == typeof(decimal))
                return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            throw new FormatException("cannot give '" + text + "' as a " + type.Name);
        }

        public static string Describe(Exception e)
        {
            return e.GetType().Name + ": " + e.Message;
        }
    }
}
