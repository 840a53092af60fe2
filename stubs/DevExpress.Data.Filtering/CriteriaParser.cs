// A working replacement for the unserved DevExpress.Data.Filtering library: the parser of the criteria language
// ([Property], 'text', numbers, #date#, ?, True/False/Null, And/Or/Not, =, <>, <, <=, >, >=, Like, In (...),
// Between(...), Is Null, functions).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DevExpress.Data.Filtering.Exceptions;

namespace DevExpress.Data.Filtering.Exceptions
{
	/// <summary>
	/// DevExpress's exception also exposes the line and column of the error; this stub carries only
	/// the message, which holds the position.
	/// </summary>
	public class CriteriaParserException : Exception
	{
		public CriteriaParserException(string message)
			: base(message)
		{
		}
	}
}

namespace DevExpress.Data.Filtering
{
	internal sealed class CriteriaParser
	{
		enum TokenKind { End, Identifier, Property, String, Number, Date, Parameter, Symbol }

		readonly string text;
		readonly object[] parameters;
		int position;
		int parameterIndex;
		TokenKind kind;
		string token;
		int tokenStart;

		public CriteriaParser(string text, object[] parameters)
		{
			this.text = text ?? string.Empty;
			this.parameters = parameters ?? new object[0];
			Next();
		}

		/// <summary>
		/// An empty text gives null criteria; anything left after the expression is an error.
		/// </summary>
		public CriteriaOperator Parse()
		{
			if (kind == TokenKind.End)
				return null;
			CriteriaOperator result = ParseOr();
			if (kind != TokenKind.End)
				throw Error("unexpected '" + token + "'");
			return result;
		}

		CriteriaParserException Error(string message)
		{
			return new CriteriaParserException(string.Format(CultureInfo.InvariantCulture, "Syntax error at position {0}: {1}.", tokenStart + 1, message));
		}

		#region Tokens

		void Next()
		{
			while (position < text.Length && char.IsWhiteSpace(text[position]))
				position++;
			tokenStart = position;
			if (position >= text.Length)
			{
				kind = TokenKind.End;
				token = "end of text";
				return;
			}
			char c = text[position];
			if (char.IsLetter(c) || c == '_')
			{
				while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
					position++;
				SetToken(TokenKind.Identifier, text.Substring(tokenStart, position - tokenStart));
			}
			else if (char.IsDigit(c) || (c == '.' && position + 1 < text.Length && char.IsDigit(text[position + 1])))
			{
				while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
					position++;
				SetToken(TokenKind.Number, text.Substring(tokenStart, position - tokenStart));
			}
			else if (c == '[')
				SetToken(TokenKind.Property, ReadUntil(']', "property name"));
			else if (c == '#')
				SetToken(TokenKind.Date, ReadUntil('#', "date"));
			else if (c == '\'')
			{
				StringBuilder builder = new StringBuilder();
				position++;
				while (true)
				{
					if (position >= text.Length)
						throw Error("unterminated string");
					if (text[position] == '\'')
					{
						// A doubled quote stands for one quote inside the string.
						if (position + 1 < text.Length && text[position + 1] == '\'')
						{
							builder.Append('\'');
							position += 2;
							continue;
						}
						position++;
						break;
					}
					builder.Append(text[position++]);
				}
				SetToken(TokenKind.String, builder.ToString());
			}
			else if (c == '?')
			{
				position++;
				SetToken(TokenKind.Parameter, "?");
			}
			else
			{
				// Only comparison, logical, comma, parenthesis and minus symbols are known, so
				// '+', '*', '/', '%', '&', '|' and '^' end in an error here, though the DevExpress
				// criteria language uses them for arithmetic and bitwise operators.
				string two = position + 1 < text.Length ? text.Substring(position, 2) : null;
				if (two == "<>" || two == "<=" || two == ">=" || two == "==" || two == "!=" || two == "&&" || two == "||")
				{
					position += 2;
					SetToken(TokenKind.Symbol, two);
				}
				else if ("()=<>,!-".IndexOf(c) >= 0)
				{
					position++;
					SetToken(TokenKind.Symbol, c.ToString());
				}
				else
					throw Error("unexpected character '" + c + "'");
			}
		}

		string ReadUntil(char close, string what)
		{
			int end = text.IndexOf(close, position + 1);
			if (end < 0)
				throw Error("unterminated " + what);
			string value = text.Substring(position + 1, end - position - 1);
			position = end + 1;
			return value;
		}

		void SetToken(TokenKind kind, string token)
		{
			this.kind = kind;
			this.token = token;
		}

		bool IsKeyword(string keyword)
		{
			return kind == TokenKind.Identifier && string.Equals(token, keyword, StringComparison.OrdinalIgnoreCase);
		}

		bool IsSymbol(string symbol)
		{
			return kind == TokenKind.Symbol && token == symbol;
		}

		void Expect(string symbol)
		{
			if (!IsSymbol(symbol))
				throw Error("'" + symbol + "' expected instead of '" + token + "'");
			Next();
		}

		#endregion

		#region Grammar

		CriteriaOperator ParseOr()
		{
			CriteriaOperator left = ParseAnd();
			if (!IsKeyword("Or") && !IsSymbol("||"))
				return left;
			List<CriteriaOperator> operands = new List<CriteriaOperator> { left };
			while (IsKeyword("Or") || IsSymbol("||"))
			{
				Next();
				operands.Add(ParseAnd());
			}
			return new GroupOperator(GroupOperatorType.Or, operands);
		}

		CriteriaOperator ParseAnd()
		{
			CriteriaOperator left = ParseNot();
			if (!IsKeyword("And") && !IsSymbol("&&"))
				return left;
			List<CriteriaOperator> operands = new List<CriteriaOperator> { left };
			while (IsKeyword("And") || IsSymbol("&&"))
			{
				Next();
				operands.Add(ParseNot());
			}
			return new GroupOperator(GroupOperatorType.And, operands);
		}

		CriteriaOperator ParseNot()
		{
			if (IsKeyword("Not") || IsSymbol("!"))
			{
				Next();
				return new UnaryOperator(UnaryOperatorType.Not, ParseNot());
			}
			return ParseComparison();
		}

		CriteriaOperator ParseComparison()
		{
			CriteriaOperator left = ParseOperand();
			BinaryOperatorType type;
			if (kind == TokenKind.Symbol && TryGetComparison(token, out type))
			{
				Next();
				return new BinaryOperator(left, ParseOperand(), type);
			}
			if (IsKeyword("Like"))
			{
				Next();
				return new BinaryOperator(left, ParseOperand(), BinaryOperatorType.Like);
			}
			if (IsKeyword("In"))
			{
				Next();
				return new InOperator(left, ParseList());
			}
			if (IsKeyword("Between"))
			{
				Next();
				List<CriteriaOperator> bounds = ParseList();
				if (bounds.Count != 2)
					throw Error("Between takes two operands");
				return new BetweenOperator(left, bounds[0], bounds[1]);
			}
			if (IsKeyword("Is"))
			{
				Next();
				bool not = IsKeyword("Not");
				if (not)
					Next();
				if (!IsKeyword("Null"))
					throw Error("Null expected after Is");
				Next();
				CriteriaOperator isNull = new UnaryOperator(UnaryOperatorType.IsNull, left);
				return not ? new UnaryOperator(UnaryOperatorType.Not, isNull) : isNull;
			}
			return left;
		}

		static bool TryGetComparison(string symbol, out BinaryOperatorType type)
		{
			switch (symbol)
			{
				case "=":
				case "==":
					type = BinaryOperatorType.Equal;
					return true;
				case "<>":
				case "!=":
					type = BinaryOperatorType.NotEqual;
					return true;
				case "<":
					type = BinaryOperatorType.Less;
					return true;
				case "<=":
					type = BinaryOperatorType.LessOrEqual;
					return true;
				case ">":
					type = BinaryOperatorType.Greater;
					return true;
				case ">=":
					type = BinaryOperatorType.GreaterOrEqual;
					return true;
			}
			type = BinaryOperatorType.Equal;
			return false;
		}

		List<CriteriaOperator> ParseList()
		{
			Expect("(");
			List<CriteriaOperator> list = new List<CriteriaOperator>();
			if (!IsSymbol(")"))
			{
				list.Add(ParseOr());
				while (IsSymbol(","))
				{
					Next();
					list.Add(ParseOr());
				}
			}
			Expect(")");
			return list;
		}

		CriteriaOperator ParseOperand()
		{
			if (IsSymbol("-"))
			{
				Next();
				CriteriaOperator operand = ParseOperand();
				OperandValue value = operand as OperandValue;
				if (!ReferenceEquals(value, null) && value.Value is int)
					return new OperandValue(-(int)value.Value);
				if (!ReferenceEquals(value, null) && value.Value is long)
					return new OperandValue(-(long)value.Value);
				if (!ReferenceEquals(value, null) && value.Value is double)
					return new OperandValue(-(double)value.Value);
				return new UnaryOperator(UnaryOperatorType.Minus, operand);
			}
			string current = token;
			switch (kind)
			{
				case TokenKind.Property:
					Next();
					return new OperandProperty(current);
				case TokenKind.String:
					Next();
					return new OperandValue(current);
				case TokenKind.Number:
					Next();
					return new OperandValue(ParseNumber(current));
				case TokenKind.Date:
					Next();
					return new OperandValue(DateTime.Parse(current, CultureInfo.InvariantCulture));
				case TokenKind.Parameter:
					Next();
					return new OperandValue(parameterIndex < parameters.Length ? parameters[parameterIndex++] : null);
				case TokenKind.Symbol:
					if (IsSymbol("("))
					{
						Next();
						CriteriaOperator inner = ParseOr();
						Expect(")");
						return inner;
					}
					break;
				case TokenKind.Identifier:
					if (IsKeyword("True") || IsKeyword("False"))
					{
						Next();
						return new OperandValue(string.Equals(current, "True", StringComparison.OrdinalIgnoreCase));
					}
					if (IsKeyword("Null"))
					{
						Next();
						return new OperandValue(null);
					}
					Next();
					if (IsSymbol("("))
					{
						FunctionOperatorType function;
						if (!Enum.TryParse(current, true, out function))
							throw Error("unknown function '" + current + "'");
						return new FunctionOperator(function, ParseList().ToArray());
					}
					// A bare name stands for a property, as [Name] does.
					return new OperandProperty(current);
			}
			throw Error("operand expected instead of '" + current + "'");
		}

		object ParseNumber(string number)
		{
			int i;
			long l;
			double d;
			if (int.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out i))
				return i;
			if (long.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out l))
				return l;
			if (double.TryParse(number, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
				return d;
			throw Error("bad number '" + number + "'");
		}

		#endregion
	}
}
