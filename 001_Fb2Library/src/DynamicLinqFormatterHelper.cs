/*
 * Each case drops the already formatted operand text into a fixed pattern at {0} and {1}, and a
 * kind with no case reaches the throw after its switch. IsNull has a case in both methods and
 * gives the same "(x = null)" text from either route.
 */
using System;
using DevExpress.Data.Filtering;

/// <summary>
/// Writes the unary operators and functions of a criteria tree in the filter text System.Linq.Dynamic reads;
/// operands come in already formatted.
/// </summary>
static class DynamicLinqFormatterHelper {
    public static string FormatUnary(UnaryOperatorType operatorType, string operand) {
        switch (operatorType) {
            case UnaryOperatorType.Not:
                // The parentheses keep a compound operand together under NOT, so "a Or b" becomes
                // NOT (a Or b) rather than negating only a.
                return string.Format("NOT ({0})", operand);
            case UnaryOperatorType.IsNull:
                return string.Format("({0} = null)", operand);
            case UnaryOperatorType.Minus:
                return string.Format("-({0})", operand);
        }
        throw new NotSupportedException();
    }

    public static string FormatFunction(FunctionOperatorType operatorType, string[] args) {
        switch (operatorType) {
            case FunctionOperatorType.IsNull:
                return string.Format("({0} = null)", args[0]);
            case FunctionOperatorType.IsNullOrEmpty:
                // The operand text appears twice, so for Title the result is ((Title = null) Or
                // (Title = '')).
                return string.Format("(({0} = null) Or ({0} = ''))", args[0]);
            case FunctionOperatorType.Trim:
                return string.Format("{0}.Trim()", args[0]);
            case FunctionOperatorType.Len:
                return string.Format("{0}.Length", args[0]);
            case FunctionOperatorType.Upper:
                return string.Format("{0}.ToUpper()", args[0]);
            case FunctionOperatorType.Lower:
                return string.Format("{0}.ToLower()", args[0]);
            case FunctionOperatorType.StartsWith:
                // This case and the two below read args[1], so they need at least two arguments; a
                // shorter array throws IndexOutOfRangeException.
                return string.Format("({0} STARTING WITH {1})", args[0], args[1]);
            case FunctionOperatorType.EndsWith:
                return string.Format("{0}.EndsWith({1})", args[0], args[1]);
            case FunctionOperatorType.Contains:
                return string.Format("({0} CONTAINING {1})", args[0], args[1]);
        }
        throw new NotSupportedException();
    }
}
