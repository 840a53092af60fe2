/*
 * Resolves named variables inside format strings through MEF: the container fills Variables with
 * lazy IVariable exports, OnImportsSatisfied indexes them by Name, and Substitute replaces each
 * pattern match with that variable's Value. Substitute reads the dictionary, so imports must be
 * satisfied before it is called.
 */
using System.ComponentModel.Composition;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;
using Fb2Library.Services;

[Export(typeof(IVariableManager))]
internal sealed class VariableManager : IVariableManager, IPartImportsSatisfiedNotification
{
    private static readonly Regex variablePattern = new Regex(StringTable.ejy(2004287786));

    private IEnumerable<Lazy<IVariable, IExportVariableMetadata>> variables;

    private IDictionary<string, IVariable> variableDictionary;

    [ImportMany(typeof(IVariable))]
    protected IEnumerable<Lazy<IVariable, IExportVariableMetadata>> Variables
    {
        set { this.variables = value; }
    }

    public void OnImportsSatisfied()
    {
        this.variableDictionary = new Dictionary<string, IVariable>(StringComparer.InvariantCultureIgnoreCase);
        // Reading Value creates each export; a later variable whose name matches an earlier one,
        // ignoring case, replaces it.
        foreach (var variable in this.variables)
        {
            this.variableDictionary[variable.Value.Name] = variable.Value;
        }
    }

    public string Substitute(string format)
    {
        return this.Substitute(format, false);
    }

    public string Substitute(string format, bool partialSubstitution)
    {
        // Null or empty input is returned unchanged without running the pattern.
        if (string.IsNullOrEmpty(format))
        {
            return format;
        }

        return variablePattern.Replace(
            format, 
            match =>
                {
                    // Unknown names become the captured name wrapped in percent signs.
                    string result = string.Concat("%", match.Groups[1].Captures[0].Value, "%");

                    IVariable variable;

                    if (this.variableDictionary.TryGetValue(match.Groups[1].Captures[0].Value, out variable))
                    {
                        // In partial mode a known variable with a null value keeps the
                        // percent-wrapped name.
                        if (partialSubstitution && variable.Value == null)
                        {
                            return result;
                        }

                        result = variable.Value;
                    }

                    return result;
                });
    }
}
