using System;

/// <summary>
/// Marks a field, property, parameter or return value that may be null; a note for the reader and
/// for code analysis, with no effect at run time. It stands in the global namespace, so in the
/// files of this part it is found before BLToolkit's mapping attribute of the same name, which
/// only the entities of Fb2Library.Framework use.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.Method | AttributeTargets.ReturnValue)]
internal sealed class NullableAttribute : Attribute
{
}
