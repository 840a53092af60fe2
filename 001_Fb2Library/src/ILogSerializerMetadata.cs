/// <summary>
/// The metadata view of an IImportStrategy export (see ImportStrategyExportAttribute): the root element
/// of the log it reads, so a strategy can be chosen before it is created.
/// </summary>
public interface ILogSerializerMetadata {
  string XmlRootElement { get; }
}
