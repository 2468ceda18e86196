using System;

/// <summary>
/// Marks a static method that native code calls back (PLPurchase's iOS billing callbacks).
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class MonoPInvokeCallbackAttribute : Attribute
{
	public MonoPInvokeCallbackAttribute(Type type)
	{
	}
}
