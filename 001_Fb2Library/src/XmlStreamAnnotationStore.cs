/*
 * Adapts a WPF XmlStreamStore to the AnnotationStore base type and takes ownership of the supplied
 * stream: add, delete, lookup, flush and AutoFlush are passed straight to the inner store, and its
 * four change events are re-raised from this object through the base class's On methods, so
 * listeners subscribe here rather than to the wrapped store. Disposing releases the inner store
 * first and then the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Annotations;
using System.Windows.Annotations.Storage;

internal sealed class XmlStreamAnnotationStore : AnnotationStore
{
  private readonly XmlStreamStore store;
  private readonly Stream stream;

  public XmlStreamAnnotationStore(Stream stream)
  {
    this.stream = stream;
    // The inner store reads and writes annotations on this stream, and subscribing right after
    // creating it forwards each later change to this object's subscribers.
    this.store = new XmlStreamStore(stream);
    this.store.AnchorChanged += new AnnotationResourceChangedEventHandler(this.HandleAnchorChanged);
    this.store.AuthorChanged += new AnnotationAuthorChangedEventHandler(this.HandleAuthorChanged);
    this.store.CargoChanged += new AnnotationResourceChangedEventHandler(this.HandleCargoChanged);
    this.store.StoreContentChanged += new StoreContentChangedEventHandler(this.HandleStoreContentChanged);
  }

  protected override void Dispose(bool disposing)
  {
    base.Dispose(disposing);
    // With disposing false, only the base class cleans up, and the store and stream are left
    // untouched.
    if (!disposing)
      return;
    this.store.Dispose();
    this.stream.Dispose();
  }

  public override void AddAnnotation(Annotation newAnnotation)
  {
    this.store.AddAnnotation(newAnnotation);
  }

  public override Annotation DeleteAnnotation(Guid annotationId)
  {
    return this.store.DeleteAnnotation(annotationId);
  }

  public override IList<Annotation> GetAnnotations(ContentLocator anchorLocator)
  {
    return this.store.GetAnnotations(anchorLocator);
  }

  public override IList<Annotation> GetAnnotations()
  {
    return this.store.GetAnnotations();
  }

  public override Annotation GetAnnotation(Guid annotationId)
  {
    return this.store.GetAnnotation(annotationId);
  }

  public override void Flush()
  {
    this.store.Flush();
  }

  public override bool AutoFlush
  {
    get
    {
      return this.store.AutoFlush;
    }
    set
    {
      this.store.AutoFlush = value;
    }
  }

  private void HandleAnchorChanged(object sender, AnnotationResourceChangedEventArgs e)
  {
    this.OnAnchorChanged(e);
  }

  private void HandleAuthorChanged(object sender, AnnotationAuthorChangedEventArgs e)
  {
    this.OnAuthorChanged(e);
  }

  private void HandleCargoChanged(object sender, AnnotationResourceChangedEventArgs e)
  {
    this.OnCargoChanged(e);
  }

  private void HandleStoreContentChanged(object sender, StoreContentChangedEventArgs e)
  {
    this.OnStoreContentChanged(e);
  }
}
