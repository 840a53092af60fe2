/*
 * An enlistment in a System.Transactions transaction that queues file actions and applies them
 * when the transaction ends. Enlist starts each action before queuing it, Prepare always votes
 * yes, Commit runs the queue in order and Rollback runs it in reverse.
 */
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

internal sealed class WorkQueueEnlistment : IEnlistmentNotification
{
    private readonly IList<FileTransactionAction> actions = new List<FileTransactionAction>();

    public WorkQueueEnlistment()
    {
    }

    #region IEnlistmentNotification Members

    public void Prepare(PreparingEnlistment preparingEnlistment)
    {
        preparingEnlistment.Prepared();
    }

    // This method is called if the transaction commits.
    public void Commit(Enlistment enlistment)
    {
        try
        {
            foreach (var item in actions)
            {
                item.Commit();
            }
        }
        finally
        {
            // This runs even when an action throws, so the queue is emptied and the transaction is
            // told Done. The exception still reaches the caller.
            actions.Clear();
            enlistment.Done();
        }
    }

    // This method is called if the transaction aborts.
    public void Rollback(Enlistment enlistment)
    {
        try
        {
            // Enumerable.Reverse yields the items in reverse order and leaves the list itself
            // unchanged.
            foreach (var item in actions.Reverse())
            {
                item.Rollback();
            }
        }
        finally
        {
            actions.Clear();
            enlistment.Done();
        }
    }

    public void InDoubt(Enlistment enlistment)
    {
        enlistment.Done();
    }

    #endregion

    public void Enlist(FileTransactionAction item)
    {
        item.BeginTransaction();
        actions.Add(item);
    }
}
