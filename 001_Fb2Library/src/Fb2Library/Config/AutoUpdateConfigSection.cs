/*
 * A configuration section that accepts every attribute, including unrecognized ones, without a
 * load error.
 */
using System.Configuration;

namespace Fb2Library.Config {
	public sealed class AutoUpdateConfigSection: ConfigurationSection {
		
		protected override bool OnDeserializeUnrecognizedAttribute(string name, string value) {
			return true;
		}

	}
}
