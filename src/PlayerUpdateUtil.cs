using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Copies values from a row dictionary onto fields of the same name (or JsonName) using reflection;
/// keys with no matching field are skipped.
/// </summary>
public class PlayerUpdateUtil
{
    public static void Update(Dictionary<string, object> dic, object instance)
    {
        // Each field takes the key of its JsonName (or JsonField) attribute, else its own name.
        foreach (var field in instance.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            object value;
            if (dic.TryGetValue(PEJson.JsonUtil.KeyOf(field), out value))
            {
                PlayerUpdateUtil.FieldSet(field, instance, value);
            }
        }
    }

    private static void FieldSet(FieldInfo field, object instance, object value)
    {
        object output = ToType(field.FieldType, value);

        // Field types not handled, and JSON nulls, keep the old value.
        if (output != null)
        {
            field.SetValue(instance, output);
        }
    }

    /// <summary>
    /// Converts a parsed JSON value to type (a field's declared type); null for a null value or a
    /// type not handled.
    /// </summary>
    internal static object ToType(Type type, object value)
    {
        object output = null;
        if (value != null)
        {
            if (type == typeof(Int64))
            {
                // Integers are expected to arrive as Int64 and are narrowed with an unchecked
                // cast, so for example 300 stored in a byte field becomes 44.
                output = (Int64)value;
            }
            if (type == typeof(UInt64))
            {
                output = (UInt64)((Int64)value);
            }
            if (type == typeof(Int32))
            {
                output = (Int32)((Int64)value);
            }
            if (type == typeof(UInt32))
            {
                output = (UInt32)((Int64)value);
            }
            if (type == typeof(Int16))
            {
                output = (Int16)((Int64)value);
            }
            if (type == typeof(UInt16))
            {
                output = (UInt16)((Int64)value);
            }
            if (type == typeof(byte))
            {
                output = (byte)((Int64)value);
            }
            if (type == typeof(sbyte))
            {
                output = (sbyte)((Int64)value);
            }
            if (type == typeof(Double))
            {
                output = (Double)value;
            }
            // Floating point values are expected to arrive as Double; a float field takes the
            // rounded value.
            if (type == typeof(float))
            {
                output = (float)((Double)value);
            }
            if (type == typeof(string))
            {
                output = (string)value;
            }
            if (type == typeof(DateTime))
            {
                // Dates must have exactly the form "2020-01-02 03:04:05"; any other layout makes
                // ParseExact throw.
                output = DateTime.ParseExact(value as string, "yyyy-MM-dd HH':'mm':'ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            }
            if (type == typeof(bool))
            {
                output = (bool)value;
            }
            if (output == null)
            {
                // Nested objects, arrays, lists, dictionaries and object fields.
                output = PEJson.JsonUtil.BuildValue(type, value);
            }
        }
        return output;
    }
}
