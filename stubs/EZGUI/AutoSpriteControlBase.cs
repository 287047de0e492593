// Stand-in for EZ GUI's AutoSpriteControlBase (the base of its buttons): a press (a tap on the control)
// invokes methodToInvoke by name on scriptWithMethodToInvoke, private methods included, without
// arguments, as MonoBehaviour.Invoke does. Input comes from the host through Press().
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class AutoSpriteControlBase : AutoSpriteBase
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	// Host: a tap on the control. An inactive control takes no tap (returns false); otherwise the
	// control changes state (toggle, radio) and then invokes; returns whether a method was invoked.
	public bool Press()
	{
		if (!gameObject.activeInHierarchy)
			return false;
		OnPress();
		return InvokeMethod();
	}

	protected virtual void OnPress()
	{
	}

	bool InvokeMethod()
	{
		if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke))
			return false;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type type = scriptWithMethodToInvoke.GetType(); type != null; type = type.BaseType)
		{
			MethodInfo method = type.GetMethod(methodToInvoke, flags, null, Type.EmptyTypes, null);
			if (method == null)
				continue;
			try
			{
				method.Invoke(scriptWithMethodToInvoke, null);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}
		throw new MissingMethodException(scriptWithMethodToInvoke.GetType().Name, methodToInvoke);
	}
}
