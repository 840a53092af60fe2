/*
 * Marks a class as a MEF export of IImportStrategy and attaches an XML root element name as export
 * metadata, which can be read through XmlRootElement.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;

using Fb2Library.Import;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
[MetadataAttribute]
public sealed class ImportStrategyExportAttribute : ExportAttribute {
  private readonly string _xmlRootElement;

  [Localizable(false)]
  public ImportStrategyExportAttribute(string xmlRootElement)
    : base(typeof(IImportStrategy)) {
    this._xmlRootElement = xmlRootElement;
  }

  #region Свойства

  public string XmlRootElement {
    get { return this._xmlRootElement; }
  }

  #endregion Свойства
}
