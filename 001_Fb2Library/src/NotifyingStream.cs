/*
 * Passes reads, writes, seeks and length calls straight to a wrapped stream and, the first time it
 * is disposed, disposes that stream and then raises Disposed. Handlers subscribe through the event
 * or through AddClosedHandler.
 */
using System;
using System.IO;

/// <summary>
/// A read-through wrapper that tells its owner when the caller closes it, so the file or archive
/// entry behind it can be released.
/// </summary>
internal sealed class NotifyingStream : Stream
{
    private readonly Stream inner;
    /// <summary>
    /// Set on the first disposing call, so later calls skip both the inner dispose and the event.
    /// </summary>
    private bool closed;

    public NotifyingStream(Stream inner)
    {
        if (inner == null)
            throw new ArgumentNullException("inner");
        this.inner = inner;
    }

    /// <summary>
    /// Raised once, after the wrapped stream is closed.
    /// </summary>
    public event EventHandler Disposed;

    public void AddClosedHandler(EventHandler handler)
    {
        Disposed += handler;
    }

    public override bool CanRead { get { return inner.CanRead; } }
    public override bool CanSeek { get { return inner.CanSeek; } }
    public override bool CanWrite { get { return inner.CanWrite; } }
    public override long Length { get { return inner.Length; } }

    public override long Position
    {
        get { return inner.Position; }
        set { inner.Position = value; }
    }

    public override void Flush()
    {
        inner.Flush();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        return inner.Read(buffer, offset, count);
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        return inner.Seek(offset, origin);
    }

    public override void SetLength(long value)
    {
        inner.SetLength(value);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        inner.Write(buffer, offset, count);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && !closed)
        {
            // Set before the inner stream is disposed, so a handler that disposes this stream
            // again returns without a second notification.
            closed = true;
            inner.Dispose();
            // Read into a local so that a handler removed between the null check and the call
            // cannot make the delegate null.
            EventHandler handler = Disposed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        base.Dispose(disposing);
    }
}
