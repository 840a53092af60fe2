/*
 * Turns a DevExpress criteria tree into a filter string by visiting each node and formatting its
 * children first. Property references become bare property names and values become literals. Most
 * operators are handed to DevExpress formatting helpers. Equality on a set of text columns and
 * LIKE are instead rewritten into CONTAINING, STARTING WITH or EndsWith forms. Between becomes two
 * LessOrEqual comparisons joined by And, and bitwise operators throw NotSupportedException.
 */
using System;
using System.Globalization;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Text;
using DevExpress.Data.Filtering;
using DevExpress.Data.Db;
using DevExpress.Data.Helpers;

sealed class CriteriaFormatter : ICriteriaVisitor {
    public static string ToFilterString(CriteriaOperator criteriaOperator) {
        // Entry point: each call uses a fresh formatter, which keeps no state between nodes.
        return (string)criteriaOperator.Accept(new CriteriaFormatter());
    }

    /// <summary>
    /// Columns whose Equal and NotEqual become substring tests. They are matched against the
    /// formatted left operand, which for a property is just its name.
    /// </summary>
    static readonly HashSet<string> StringColumns = new HashSet<string>() { "Title", "FirstAuthor", "BookStorageEntryCache", "PublishIsbn", "Date" };

    #region ICriteriaVisitor Members

    object ICriteriaVisitor.Visit(BetweenOperator theBetweenOperator) {
        // Example: Between(Price, 1, 5) is formatted as And(1 <= Price, Price <= 5).
        return FormatCriteria((CriteriaOperator.And(new BinaryOperator(theBetweenOperator.BeginExpression, theBetweenOperator.TestExpression, BinaryOperatorType.LessOrEqual), new BinaryOperator(theBetweenOperator.TestExpression, theBetweenOperator.EndExpression, BinaryOperatorType.LessOrEqual))));
    }
    object ICriteriaVisitor.Visit(BinaryOperator theBinaryOperator) {
        switch (theBinaryOperator.OperatorType) {
            case BinaryOperatorType.BitwiseAnd:
            case BinaryOperatorType.BitwiseOr:
            case BinaryOperatorType.BitwiseXor:
                throw new NotSupportedException();
        }
        var leftOperand = FormatCriteria(theBinaryOperator.LeftOperand);
        var rightOperand = FormatCriteria(theBinaryOperator.RightOperand);
        switch (theBinaryOperator.OperatorType) {
            case BinaryOperatorType.Equal:
            case BinaryOperatorType.NotEqual: {
                // Example: Title = 'War' gives (Title CONTAINING ('War')), and Title <> 'War'
                // gives NOT (Title CONTAINING ('War')).
                if (StringColumns.Contains(leftOperand)) {
                    var op = theBinaryOperator.OperatorType == BinaryOperatorType.Equal ? "" : "NOT ";
                    return string.Format("{2}({0} CONTAINING {1})", leftOperand, rightOperand, op);
                }
                return BaseFormatterHelper.DefaultFormatBinary(theBinaryOperator.OperatorType, leftOperand, rightOperand);
            }

            case BinaryOperatorType.Like: {
                // The right side must be an OperandValue, or the cast throws. Each branch writes
                // the trimmed pattern back into that operand, so the caller's criteria object is
                // changed. Example: 'abc%' becomes (Title STARTING WITH ('abc')).
                var operandValue = (OperandValue)theBinaryOperator.RightOperand;
                string value = string.Format("{0}", operandValue.Value);

                if (value.EndsWith("%") && !value.StartsWith("%")) {
                    operandValue.Value = value.Substring(0, value.Length - 1);
                    return string.Format("({0} STARTING WITH {1})", leftOperand, FormatCriteria(operandValue));
                }
                if (value.StartsWith("%") && !value.EndsWith("%")) {
                    operandValue.Value = value.Substring(1);
                    return string.Format("{0}.EndsWith({1})", leftOperand, FormatCriteria(operandValue));
                }
                // Any other pattern loses its first and last character, e.g. '%abc%' becomes
                // (Title CONTAINING ('abc')).
                operandValue.Value = value.Substring(1, value.Length - 2);
                return string.Format("({0} CONTAINING {1})", leftOperand, FormatCriteria(operandValue));
            }
        }
        return BaseFormatterHelper.DefaultFormatBinary(theBinaryOperator.OperatorType, leftOperand,
            rightOperand);
    }
    object ICriteriaVisitor.Visit(UnaryOperator theUnaryOperator) {
        return DynamicLinqFormatterHelper.FormatUnary(theUnaryOperator.OperatorType, FormatCriteria(theUnaryOperator.Operand));
    }
    object ICriteriaVisitor.Visit(InOperator theInOperator) {
        string leftOperand = FormatCriteria(theInOperator.LeftOperand);
        var builder1 = new StringBuilder();
        foreach (CriteriaOperator local1 in theInOperator.Operands) {
            if (builder1.Length > 0) {
                builder1.Append(',');
            }
            builder1.Append(FormatCriteria(local1));
        }
        return string.Format(CultureInfo.InvariantCulture, "({0} IN ({1}))", new object[] { leftOperand, builder1.ToString() });
    }
    object ICriteriaVisitor.Visit(GroupOperator theGroupOperator) {
        StringCollection collection1 = new StringCollection();
        foreach (CriteriaOperator criteriaOperator in theGroupOperator.Operands) {
            string text1 = this.FormatCriteria(criteriaOperator);
            // Operands that format to null, such as a null operand, are dropped and add no empty
            // brackets.
            if (text1 == null)
                continue;
            collection1.Add(text1);
        }
        // The delimiter is ')' + operator name + '(', so operands a and b under And give
        // (a)And(b).
        return "(" + StringListHelper.DelimitedText(collection1, ")" + theGroupOperator.OperatorType.ToString() + "(") + ")";
    }
    object ICriteriaVisitor.Visit(OperandValue theOperand) {
        if (theOperand.Value is string) {
            // Strings are quoted with embedded quotes doubled, e.g. O'Neil becomes ('O''Neil').
            // Other values use their current-culture text without quotes.
            return string.Format("('{0}')", ((string)theOperand.Value).Replace("'", "''"));
        }
        return string.Format("{0}", theOperand.Value);
    }
    object ICriteriaVisitor.Visit(FunctionOperator theOperator) {
        string[] args = new string[theOperator.Operands.Count];
        for (int i = 0; i < theOperator.Operands.Count; i++) {
            args[i] = this.FormatCriteria(theOperator.Operands[i]);
        }
        return DynamicLinqFormatterHelper.FormatFunction(theOperator.OperatorType, args);
    }

    string FormatCriteria(OperandProperty criteria) {
        return criteria.PropertyName;
    }

    protected string FormatCriteria(CriteriaOperator operand) {
        if (ReferenceEquals(operand, null)) {
            return null;
        }
        // Properties bypass the visitor and return only their name, which the StringColumns check
        // relies on.
        if (operand is OperandProperty) {
            return FormatCriteria((OperandProperty)operand);
        }
        return (string)operand.Accept(this);
    }
    #endregion
}
