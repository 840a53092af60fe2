/// <summary>
/// One file operation queued on a WorkQueueEnlistment: BeginTransaction runs when it is queued,
/// Commit or Rollback when the transaction ends.
/// </summary>
internal interface FileTransactionAction
{
    void BeginTransaction();
    void Commit();
    void Rollback();
}
