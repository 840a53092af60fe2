/*
 * Ranks Russian, Ukrainian and English for a text by comparing the text's fingerprint with
 * fingerprints deserialized from embedded resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using Fb2Library.Services;
using Fb2Library.Utils;

[Export(typeof(ILanguageIdentifier))]
sealed class LanguageIdentifier : ILanguageIdentifier {
	private static readonly TextFingerPrint Russian = CreateFingerPrint("Fb2Library.Resources.Russian.cm");
	private static readonly TextFingerPrint Ukrainian = CreateFingerPrint("Fb2Library.Resources.Ukrainian.cm");
	private static readonly TextFingerPrint English = CreateFingerPrint("Fb2Library.Resources.English.cm");
	/// <summary>
	/// Static initializers run in textual order, so this dictionary must stay below the three
	/// fields it reads or it would hold nulls.
	/// </summary>
	private static readonly IDictionary <string, TextFingerPrint> TextFingerPrints =
		new Dictionary<string, TextFingerPrint> {
				{
					"ru",
					Russian
				} ,
				{
					"uk",
					Ukrainian
				} , 
				{
					"en",
					English
				}
			};


	private static TextFingerPrint CreateFingerPrint(string resourceName) {
		using(Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)) {
			// The formatter resolves serialized types through the Binder supplied by
			// TextFingerPrint.
			BinaryFormatter formatter = new BinaryFormatter {
				Binder = TextFingerPrint.Binder
			};
			TextFingerPrint fingerPrint = (TextFingerPrint)formatter.Deserialize(resourceStream);
			return fingerPrint;
		}
	}
	#region ILanguageIdentifier Members

	public IEnumerable <Tuple <string, double>> Identify(string inputText) {
		// An empty string is also rejected, with ArgumentNullException.
		if(string.IsNullOrEmpty(inputText)) {
			throw new ArgumentNullException("inputText");
		}


		TextFingerPrint inputFingerPrint = new TextFingerPrint(inputText);

		// Returns language codes with their distances, sorted ascending so the smallest distance
		// comes first. The query is deferred: distances are computed when it is enumerated.
		return (from x in TextFingerPrints select new Tuple <string, double>(x.Key, x.Value.Distance(inputFingerPrint))).OrderBy(answer => {
						return answer.Item2;
					});
	}
	#endregion
}
