/*
 * Scores text against possible languages and returns each language paired with a double.
 */
using System;
using System.Collections.Generic;

namespace Fb2Library.Services
{
	public interface ILanguageIdentifier
	{
		IEnumerable<Tuple<string, double>> Identify(string text);
	}
}
