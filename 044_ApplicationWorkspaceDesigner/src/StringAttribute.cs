/*
 * Attributes that carry a string. GetAttributeValue finds TQ's member named by obj.ToString() and
 * returns the Value of its first T attribute.
 */
using System;
using System.Reflection;

namespace Application.WorkspaceDesigner;

public abstract class StringAttribute : Attribute
{
	protected StringAttribute(string value)
	{
		Value = value;
	}

	public string Value { get; protected set; }

	public static string GetAttributeValue<T, TQ>(object obj) where T : StringAttribute
	{
		return ((T) typeof(TQ).GetMember(obj.ToString())[0].GetCustomAttributes(typeof(T), false)[0]).Value;
	}
}

public class TagName : StringAttribute
{
	public TagName(string value) : base(value)
	{
	}
}
