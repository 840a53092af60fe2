namespace Fb2Library.Import {
    /// <summary>
    /// The access provider for databases that take the program's standard SQL, with no
    /// provider-specific variant of their own.
    /// </summary>
    public interface IStandardDataAccessProvider : IDatabaseAccessProvider {
    }
}
