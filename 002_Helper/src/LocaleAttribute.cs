using System;

/// <summary>
/// Names the locale key of an enum member and the text shown when the key is missing.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class LocaleAttribute : Attribute
{
	public string Key { get; private set; }
	public string DefaultText { get; private set; }

	public LocaleAttribute(string key, string defaultText)
	{
		Key = key;
		DefaultText = defaultText;
	}
}
