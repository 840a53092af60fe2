using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Fb2Library.Config;
using RStrings = Fb2Library.Properties.Strings;

namespace Fb2Library.Options
{
	public sealed class MirrorUrlValidationRule : ValidationRule
	{
		/// <summary>
		/// When overridden in a derived class, performs validation checks on a value.
		/// </summary>
		/// <param name="value">The value from the binding target to check.</param>
		/// <param name="cultureInfo">The culture to use in this rule.</param>
		/// <returns>
		/// A <see cref="T:System.Windows.Controls.ValidationResult"/> object.
		/// </returns>
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// The value is a BindingExpression only when the rule runs at the UpdatedValue or
			// CommittedValue step. At any other step, the input passes unchecked.
			BindingExpression bindingExpression = value as BindingExpression;
			if (bindingExpression == null)
			{
				return ValidationResult.ValidResult;
			}
			DownloadMirrorElementWrapper downloadMirrorElementWrapper = bindingExpression.DataItem as DownloadMirrorElementWrapper;
			if (downloadMirrorElementWrapper == null)
			{
				return ValidationResult.ValidResult;
			}
			// This checks the wrapper's stored Url, not the raw text from the binding.
			if (string.IsNullOrEmpty(downloadMirrorElementWrapper.Url))
			{
				return new ValidationResult(false, RStrings.ValidationRules_MirrorUrlValidationRule_ErrorEmpty);
			}
			Uri result;
			if (!Uri.TryCreate(downloadMirrorElementWrapper.Url, UriKind.Absolute, out result))
			{
				if (!Uri.TryCreate(Uri.UriSchemeHttp + "://" + downloadMirrorElementWrapper.Url, UriKind.Absolute, out result))
				{
					return new ValidationResult(false, RStrings.ValidationRules_MirrorUrlValidationRule_ErrorInvalid);
				}
				return ValidationResult.ValidResult;
			}
			return ValidationResult.ValidResult;
		}
	}
}
