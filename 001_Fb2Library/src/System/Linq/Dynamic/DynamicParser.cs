/*
 * Turns a filter string into a LINQ expression tree by recursive descent with a single token of
 * lookahead. NextToken keeps the current token in tokenId, tokenText and tokenPos, and each
 * grammar level consumes what it recognizes before calling the next tighter level. Parse runs
 * ParseOr, requires that the whole text was consumed and adapts the result to the requested type.
 * Comparisons pass both sides through Unify so that constants take the type they are compared
 * with, and every error is a ParseException that carries the offending token's index.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace System.Linq.Dynamic
{
	public sealed class ParseException : Exception
	{
		/// <summary>
		/// The message carries the position, e.g. "Syntax error (at index 7)"; Position is the
		/// index in the text where the offending token starts.
		/// </summary>
		public ParseException(string message, int position)
			: base(string.Format(CultureInfo.InvariantCulture, "{0} (at index {1})", message, position))
		{
			Position = position;
		}

		public int Position { get; private set; }
	}

	/// <summary>
	/// Reads the filter text CriteriaFormatter writes: members of "it", 'text' with doubled quotes, numbers,
	/// true/false/null, @0.., And/Or (also &amp;&amp; ||), NOT, = == &lt;&gt; != &lt; &lt;= &gt; &gt;=, STARTING WITH,
	/// CONTAINING, IN (...), and member or method access such as Title.EndsWith('x') or Title.Length.
	/// </summary>
	internal sealed class DynamicParser
	{
		private enum TokenId { End, Identifier, StringLiteral, NumberLiteral, Symbol }

		private readonly Dictionary<string, ParameterExpression> symbols = new Dictionary<string, ParameterExpression>(StringComparer.OrdinalIgnoreCase);
		private readonly object[] values;
		private readonly string text;
		private ParameterExpression it;
		/// <summary>
		/// textPos is the next character to read; tokenPos is where the current token starts, and
		/// every error reports it.
		/// </summary>
		private int textPos;
		private int tokenPos;
		private TokenId tokenId;
		private string tokenText;

		public DynamicParser(ParameterExpression[] parameters, string expression, object[] values)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");
			if (parameters != null)
			{
				foreach (ParameterExpression parameter in parameters)
				{
					// The unnamed parameter is "it", whose members are reached by bare names.
					if (string.IsNullOrEmpty(parameter.Name))
						it = parameter;
					else
						symbols.Add(parameter.Name, parameter);
				}
				// A single parameter that has a name also becomes "it", so bare member names still
				// resolve against it.
				if (it == null && parameters.Length == 1)
					it = parameters[0];
			}
			this.values = values ?? new object[0];
			text = expression;
			NextToken();
		}

		public Expression Parse(Type resultType)
		{
			int exprPos = tokenPos;
			Expression expr = ParseOr();
			// The whole text must be consumed: in Title = 'a' Year, parsing stops after the
			// comparison and leaves Year, which raises "Syntax error".
			if (tokenId != TokenId.End)
				throw Error("Syntax error");
			if (resultType != null && expr.Type != resultType)
			{
				// A nullable condition counts only when it is true.
				if (resultType == typeof(bool) && expr.Type == typeof(bool?))
					return Expression.Equal(expr, Expression.Constant(true, typeof(bool?)));
				try
				{
					// Other types are converted where .NET allows it, e.g. int to object; where no
					// conversion exists, the error reports the expression's start.
					return Expression.Convert(expr, resultType);
				}
				catch (InvalidOperationException)
				{
					throw new ParseException("Expression of type '" + resultType.Name + "' expected", exprPos);
				}
			}
			return expr;
		}

		#region Grammar

		/// <summary>
		/// Precedence from loosest to tightest is or, and, not, comparison, unary minus, then
		/// primary with member access. Operators chain to the left, so a or b or c becomes (a
		/// OrElse b) OrElse c, and both sides go through ToBool so that nullable conditions can be
		/// combined.
		/// </summary>
		private Expression ParseOr()
		{
			Expression left = ParseAnd();
			while (TokenIs("or") || TokenIs("||"))
			{
				NextToken();
				left = Expression.OrElse(ToBool(left), ToBool(ParseAnd()));
			}
			return left;
		}

		private Expression ParseAnd()
		{
			Expression left = ParseNot();
			while (TokenIs("and") || TokenIs("&&"))
			{
				NextToken();
				left = Expression.AndAlso(ToBool(left), ToBool(ParseNot()));
			}
			return left;
		}

		private Expression ParseNot()
		{
			if (TokenIs("not") || TokenIs("!"))
			{
				NextToken();
				// NOT recurses into itself, so "not not x" works, and it binds looser than a
				// comparison: "not Year = 1" negates the whole comparison.
				return Expression.Not(ToBool(ParseNot()));
			}
			return ParseComparison();
		}

		private Expression ParseComparison()
		{
			Expression left = ParseUnary();
			string op = tokenText;
			// Only Symbol tokens are operators, and the operator text is saved before NextToken
			// replaces it. There is one comparison per level, so in a = 1 = 2 the second "=" is
			// left for Parse to reject.
			switch (tokenId == TokenId.Symbol ? op : null)
			{
				case "=":
				case "==":
				case "<>":
				case "!=":
				case "<":
				case "<=":
				case ">":
				case ">=":
					NextToken();
					return Compare(op, left, ParseUnary());
			}
			// STARTING WITH becomes left.StartsWith(right), and CONTAINING becomes
			// left.Contains(right).
			if (TokenIs("starting"))
			{
				NextToken();
				if (!TokenIs("with"))
					throw Error("'WITH' expected");
				NextToken();
				return CallString("StartsWith", left, ParseUnary());
			}
			if (TokenIs("containing"))
			{
				NextToken();
				return CallString("Contains", left, ParseUnary());
			}
			if (TokenIs("in"))
			{
				NextToken();
				Expect("(");
				Expression result = null;
				// Each listed value is compared with the same left side and the results are or-ed:
				// Id in (1, 2, 3) becomes (Id = 1 OrElse Id = 2) OrElse Id = 3. An empty list
				// fails with "Expression expected".
				do
				{
					Expression item = Compare("=", left, ParseUnary());
					result = result == null ? item : Expression.OrElse(result, item);
				}
				while (Accept(","));
				Expect(")");
				return result;
			}
			return left;
		}

		private Expression ParseUnary()
		{
			if (TokenIs("-"))
			{
				NextToken();
				return Expression.Negate(ParseUnary());
			}
			Expression expr = ParsePrimaryStart();
			// Member and method access chain from left to right, each step typed by the previous
			// one: Title.Length reads Length of the string Title.
			while (TokenIs("."))
			{
				NextToken();
				expr = ParseMemberAccess(expr.Type, expr);
			}
			return expr;
		}

		private Expression ParsePrimaryStart()
		{
			string current = tokenText;
			switch (tokenId)
			{
				case TokenId.StringLiteral:
					NextToken();
					return Expression.Constant(current);
				case TokenId.NumberLiteral:
					NextToken();
					return ParseNumber(current);
				case TokenId.Identifier:
					if (TokenIs("true") || TokenIs("false"))
					{
						NextToken();
						return Expression.Constant(string.Equals(current, "true", StringComparison.OrdinalIgnoreCase));
					}
					if (TokenIs("null"))
					{
						NextToken();
						// An untyped null is an object constant; Unify later retypes it to the
						// other operand's type.
						return Expression.Constant(null);
					}
					if (TokenIs("it"))
					{
						NextToken();
						return It();
					}
					ParameterExpression symbol;
					if (symbols.TryGetValue(current, out symbol))
					{
						NextToken();
						return symbol;
					}
					// Any other identifier is a member of "it", so Title becomes it.Title; the
					// token is left for ParseMemberAccess to consume.
					return ParseMemberAccess(It().Type, It());
				case TokenId.Symbol:
					if (current == "(")
					{
						NextToken();
						Expression inner = ParseOr();
						Expect(")");
						return inner;
					}
					if (current == "@")
					{
						NextToken();
						int index;
						if (tokenId != TokenId.NumberLiteral || !int.TryParse(tokenText, NumberStyles.None, CultureInfo.InvariantCulture, out index) || index >= values.Length)
							throw Error("Value index expected");
						NextToken();
						// @0 takes values[0]. An Expression value is spliced into the tree as it
						// is, and any other value becomes a constant; the index must be an
						// unsigned integer below values.Length.
						Expression value = values[index] as Expression;
						return value ?? Expression.Constant(values[index]);
					}
					break;
			}
			throw Error("Expression expected");
		}

		private Expression ParseMemberAccess(Type type, Expression instance)
		{
			int errorPos = tokenPos;
			string name = tokenText;
			if (tokenId != TokenId.Identifier)
				throw Error("Identifier expected");
			NextToken();
			if (TokenIs("("))
			{
				NextToken();
				List<Expression> args = new List<Expression>();
				if (!TokenIs(")"))
				{
					do
						args.Add(ParseOr());
					while (Accept(","));
				}
				Expect(")");
				Type[] argTypes = args.Select(a => a.Type).ToArray();
				// A method matches by name without regard to case and by exact parameter types.
				// Title.Substring(1) finds Substring(int), while an int argument for a long
				// parameter finds nothing, and the first match in GetMethods order wins.
				MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
					.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.IsStatic == (instance == null)
						&& m.GetParameters().Select(p => p.ParameterType).SequenceEqual(argTypes));
				if (method == null)
					throw new ParseException("No applicable method '" + name + "' exists in type '" + type.Name + "'", errorPos);
				return Expression.Call(instance, method, args);
			}
			// Properties and fields are found without regard to case, so title reaches Title.
			MemberInfo member = type.GetMember(name, MemberTypes.Property | MemberTypes.Field, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase).FirstOrDefault();
			if (member == null)
				throw new ParseException("No property or field '" + name + "' exists in type '" + type.Name + "'", errorPos);
			return Expression.MakeMemberAccess(instance, member);
		}

		private ParameterExpression It()
		{
			if (it == null)
				throw Error("No 'it' is in scope");
			return it;
		}

		private Expression ParseNumber(string number)
		{
			int i;
			long l;
			double d;
			// The narrowest type that holds the digits wins: 42 is an int, 3000000000 exceeds
			// int's 2147483647 and becomes a long, and 1.5 is a double. Tokens never carry a sign,
			// because ParseUnary applies the minus.
			if (int.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out i))
				return Expression.Constant(i);
			if (long.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out l))
				return Expression.Constant(l);
			if (double.TryParse(number, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
				return Expression.Constant(d);
			throw Error("Invalid number '" + number + "'");
		}

		#endregion

		#region Operands

		private static Expression ToBool(Expression expr)
		{
			// A bool? counts only when it is true, so null acts as false; any other type passes
			// through unchanged.
			if (expr.Type == typeof(bool?))
				return Expression.Equal(expr, Expression.Constant(true, typeof(bool?)));
			return expr;
		}

		private static Expression CallString(string methodName, Expression left, Expression right)
		{
			// Non-string sides are turned into text first: Year containing 19 becomes
			// Year.ToString().Contains(19.ToString()).
			if (left.Type != typeof(string))
				left = Expression.Call(left, "ToString", Type.EmptyTypes);
			if (right.Type != typeof(string))
				right = Expression.Call(right, "ToString", Type.EmptyTypes);
			return Expression.Call(left, typeof(string).GetMethod(methodName, new Type[] { typeof(string) }), right);
		}

		private static bool IsNullable(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
		}

		/// <summary>
		/// Numeric types run from narrowest to widest, and Unify picks the later of the two, so int
		/// and long meet at long, and long and double at double.
		/// </summary>
		private static readonly Type[] NumericRank = { typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) };

		/// <summary>
		/// Brings a constant to the other side's type; otherwise widens numbers and lifts to nullable where one side is.
		/// </summary>
		private static void Unify(ref Expression left, ref Expression right)
		{
			if (left.Type == right.Type)
				return;
			ConstantExpression constant = right as ConstantExpression;
			// A constant side is converted to the other side's type first: in Year = '2001' the
			// string becomes the int 2001, so no widening is needed.
			if (constant != null && TryConvert(constant, left.Type, ref right))
				return;
			constant = left as ConstantExpression;
			if (constant != null && TryConvert(constant, right.Type, ref left))
				return;
			Type leftType = Nullable.GetUnderlyingType(left.Type) ?? left.Type;
			Type rightType = Nullable.GetUnderlyingType(right.Type) ?? right.Type;
			int leftRank = Array.IndexOf(NumericRank, leftType);
			int rightRank = Array.IndexOf(NumericRank, rightType);
			// Two different non-numeric types get no target and stay unchanged, and Compare then
			// reports them as incompatible.
			Type target = leftRank >= 0 && rightRank >= 0 ? NumericRank[Math.Max(leftRank, rightRank)] : leftType == rightType ? leftType : null;
			if (target == null)
				return;
			if (IsNullable(left.Type) || IsNullable(right.Type))
				target = typeof(Nullable<>).MakeGenericType(target);
			if (left.Type != target)
				left = Expression.Convert(left, target);
			if (right.Type != target)
				right = Expression.Convert(right, target);
		}

		private static bool TryConvert(ConstantExpression constant, Type type, ref Expression result)
		{
			object value = constant.Value;
			if (value == null)
			{
				// null converts only to reference and nullable types; against a plain int it
				// fails, and the operands are left as they are.
				if (type.IsValueType && !IsNullable(type))
					return false;
				result = Expression.Constant(null, type);
				return true;
			}
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			try
			{
				// Enums accept a name, matched without regard to case, or a number. Other targets
				// go through Convert.ChangeType with the invariant culture, and a FormatException,
				// such as for 'abc' to int, means no conversion.
				if (target.IsEnum)
					value = value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, value);
				else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
					value = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
				else
					return false;
			}
			catch (FormatException)
			{
				return false;
			}
			result = Expression.Constant(value, type);
			return true;
		}

		private Expression Compare(string op, Expression left, Expression right)
		{
			Unify(ref left, ref right);
			if (left.Type == typeof(string) && op != "=" && op != "==" && op != "<>" && op != "!=")
			{
				// Strings are ordered through String.Compare, which the LINQ providers translate.
				left = Expression.Call(typeof(string).GetMethod("Compare", new Type[] { typeof(string), typeof(string) }), left, right);
				right = Expression.Constant(0);
			}
			try
			{
				switch (op)
				{
					case "=":
					case "==":
						return Expression.Equal(left, right);
					case "<>":
					case "!=":
						return Expression.NotEqual(left, right);
					case "<":
						return Expression.LessThan(left, right);
					case "<=":
						return Expression.LessThanOrEqual(left, right);
					case ">":
						return Expression.GreaterThan(left, right);
					default:
						return Expression.GreaterThanOrEqual(left, right);
				}
			}
			catch (InvalidOperationException)
			{
				throw Error("Operator '" + op + "' incompatible with operand types '" + left.Type.Name + "' and '" + right.Type.Name + "'");
			}
		}

		#endregion

		#region Tokens

		private bool TokenIs(string id)
		{
			return (tokenId == TokenId.Identifier || tokenId == TokenId.Symbol) && string.Equals(tokenText, id, StringComparison.OrdinalIgnoreCase);
		}

		private bool Accept(string symbol)
		{
			if (!TokenIs(symbol))
				return false;
			NextToken();
			return true;
		}

		private void Expect(string symbol)
		{
			if (!Accept(symbol))
				throw Error("'" + symbol + "' expected");
		}

		private ParseException Error(string message)
		{
			return new ParseException(message, tokenPos);
		}

		private void NextToken()
		{
			while (textPos < text.Length && char.IsWhiteSpace(text[textPos]))
				textPos++;
			tokenPos = textPos;
			if (textPos >= text.Length)
			{
				tokenId = TokenId.End;
				tokenText = string.Empty;
				return;
			}
			char c = text[textPos];
			if (char.IsLetter(c) || c == '_')
			{
				while (textPos < text.Length && (char.IsLetterOrDigit(text[textPos]) || text[textPos] == '_'))
					textPos++;
				tokenId = TokenId.Identifier;
			}
			else if (char.IsDigit(c))
			{
				// A dot is part of a number only when a digit follows it: 3.14 is one token, while
				// 1.ToString() gives 1, ".", ToString.
				while (textPos < text.Length && (char.IsDigit(text[textPos]) || (text[textPos] == '.' && textPos + 1 < text.Length && char.IsDigit(text[textPos + 1]))))
					textPos++;
				tokenId = TokenId.NumberLiteral;
			}
			else if (c == '\'' || c == '"')
			{
				StringBuilder builder = new StringBuilder();
				textPos++;
				while (true)
				{
					if (textPos >= text.Length)
						throw Error("Unterminated string literal");
					if (text[textPos] == c)
					{
						// A doubled quote stands for one quote inside the literal.
						if (textPos + 1 < text.Length && text[textPos + 1] == c)
						{
							// 'it''s' reads as it's.
							builder.Append(c);
							textPos += 2;
							continue;
						}
						textPos++;
						break;
					}
					builder.Append(text[textPos++]);
				}
				tokenId = TokenId.StringLiteral;
				// The unescaped content becomes the token text, so this branch returns before the
				// Substring that the other tokens use.
				tokenText = builder.ToString();
				return;
			}
			else
			{
				string two = textPos + 1 < text.Length ? text.Substring(textPos, 2) : null;
				// Two-character operators are tried first, so "<=" is not read as "<" and then
				// "="; a single "&" or "|" is a syntax error.
				if (two == "<>" || two == "<=" || two == ">=" || two == "==" || two == "!=" || two == "&&" || two == "||")
					textPos += 2;
				else if ("()=<>,.!-@".IndexOf(c) >= 0)
					textPos++;
				else
					throw Error("Syntax error '" + c + "'");
				tokenId = TokenId.Symbol;
			}
			tokenText = text.Substring(tokenPos, textPos - tokenPos);
		}

		#endregion
	}
}
