// A working replacement for the unserved DevExpress library: the text helpers the project's criteria formatter uses.
using System.Collections.Specialized;

namespace DevExpress.Data.Db
{
	using DevExpress.Data.Filtering;

	public static class BaseFormatterHelper
	{
		/// <summary>
		/// Writes "(left op right)" with the operator's usual infix sign.
		/// </summary>
		public static string DefaultFormatBinary(BinaryOperatorType operatorType, string leftOperand, string rightOperand)
		{
			string sign;
			switch (operatorType)
			{
				case BinaryOperatorType.Equal: sign = "="; break;
				case BinaryOperatorType.NotEqual: sign = "<>"; break;
				case BinaryOperatorType.Greater: sign = ">"; break;
				case BinaryOperatorType.Less: sign = "<"; break;
				case BinaryOperatorType.LessOrEqual: sign = "<="; break;
				case BinaryOperatorType.GreaterOrEqual: sign = ">="; break;
				case BinaryOperatorType.Like: sign = "LIKE"; break;
				case BinaryOperatorType.BitwiseAnd: sign = "&"; break;
				case BinaryOperatorType.BitwiseOr: sign = "|"; break;
				default: sign = "^"; break;
			}
			return "(" + leftOperand + " " + sign + " " + rightOperand + ")";
		}
	}
}

namespace DevExpress.Data.Helpers
{
	public static class StringListHelper
	{
		public static string DelimitedText(StringCollection list, string delimiter)
		{
			string[] items = new string[list.Count];
			list.CopyTo(items, 0);
			return string.Join(delimiter, items);
		}
	}
}
