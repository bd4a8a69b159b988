using System;

/// <summary>
/// Marks a string field that the inspector edits as a long text.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LongStringAttribute : Attribute
{
}
