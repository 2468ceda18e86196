using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Copies values from a row dictionary onto fields of the same name using reflection; keys with no
/// matching field are skipped.
/// </summary>
public class PlayerUpdateUtil
{
    public static void Update(Dictionary<string, object> dic, object instance)
    {
        foreach (var kv in dic)
        {
            var field = instance.GetType().GetField(kv.Key, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetField);

            if (field != null)
            {
                PlayerUpdateUtil.FieldSet(field, instance, kv.Value);
            }
        }
    }

    private static void FieldSet(FieldInfo field, object instance, object value)
    {
        object output = null;
        object val = field.GetValue(instance);
        // The target type comes from the field's current value, so null fields, such as strings
        // that are still null, are never set.
        if (val != null)
        {
            if (val.GetType() == typeof(Int64))
            {
                // Integers are expected to arrive as Int64 and are narrowed with an unchecked
                // cast, so for example 300 stored in a byte field becomes 44.
                output = (Int64)value;
            }
            if (val.GetType() == typeof(UInt64))
            {
                output = (UInt64)((Int64)value);
            }
            if (val.GetType() == typeof(Int32))
            {
                output = (Int32)((Int64)value);
            }
            if (val.GetType() == typeof(UInt32))
            {
                output = (UInt32)((Int64)value);
            }
            if (val.GetType() == typeof(Int16))
            {
                output = (Int16)((Int64)value);
            }
            if (val.GetType() == typeof(UInt16))
            {
                output = (UInt16)((Int64)value);
            }
            if (val.GetType() == typeof(byte))
            {
                output = (byte)((Int64)value);
            }
            if (val.GetType() == typeof(sbyte))
            {
                output = (sbyte)((Int64)value);
            }
            if (val.GetType() == typeof(Double))
            {
                output = (Double)value;
            }
            // Floating point values are expected to arrive as Double; a float field takes the
            // rounded value.
            if (val.GetType() == typeof(float))
            {
                output = (float)((Double)value);
            }
            if (val.GetType() == typeof(string))
            {
                output = (string)value;
            }
            if (val.GetType() == typeof(DateTime))
            {
                // Dates must have exactly the form "2020-01-02 03:04:05"; any other layout makes
                // ParseExact throw.
                output = DateTime.ParseExact(value as string, "yyyy-MM-dd HH':'mm':'ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            }
        }

        // Field types not listed above keep their old value.
        if (output != null)
        {
            field.SetValue(instance, output);
        }
    }
}
