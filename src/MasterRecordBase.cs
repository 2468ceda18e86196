using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Base of the master records: FieldUpdate sets the public field named by the key from a parsed
/// JSON value (long, double, string, bool or null), converted to the field's type.
/// </summary>
[Serializable]
public abstract class MasterRecordBase
{
	/// <summary>
	/// Keys that name no field are ignored.
	/// </summary>
	public void FieldUpdate(KeyValuePair<string, object> pair)
	{
		if (pair.Key == null)
		{
			return;
		}
		FieldInfo field = GetType().GetField(pair.Key, BindingFlags.Public | BindingFlags.Instance);
		if (field == null)
		{
			return;
		}
		try
		{
			field.SetValue(this, ConvertValue(pair.Value, field.FieldType));
		}
		catch (Exception e)
		{
			// A value of the wrong shape leaves the field as it was.
			Debug.LogError(GetType().Name + "." + pair.Key + ": " + e.Message);
		}
	}

	private static object ConvertValue(object value, Type type)
	{
		if (type == typeof(string))
		{
			// Strings never stay null, so callers may compare with string.Empty.
			if (value == null)
			{
				return string.Empty;
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
		if (type == typeof(bool))
		{
			string text = value as string;
			if (text != null)
			{
				return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
			}
			return value != null && Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
		}
		if (type.IsEnum)
		{
			string text = value as string;
			if (text != null)
			{
				return Enum.Parse(type, text, true);
			}
			return Enum.ToObject(type, value == null ? 0L : Convert.ToInt64(value, CultureInfo.InvariantCulture));
		}
		if (value == null)
		{
			return Activator.CreateInstance(type);
		}
		// int from long, float from double or long, and numbers written as strings.
		return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}
}
