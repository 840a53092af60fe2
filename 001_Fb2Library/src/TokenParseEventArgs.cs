/*
 * Carries a token's text to handlers, which may set Token to a parsed value or cancel; Cancel
 * starts false.
 */
using System.ComponentModel;

public sealed class TokenParseEventArgs : CancelEventArgs
{
	private readonly string tokenText;
	private object token;

	public TokenParseEventArgs(string tokenText) : base(false)
	{
		this.tokenText = tokenText;
	}

	public string TokenText
	{
		get { return this.tokenText; }
	}

	public object Token
	{
		get { return this.token; }
		set { this.token = value; }
	}
}
