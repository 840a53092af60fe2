/*
 * Two hand-built iterator state machines turn a forward-only XmlReader into a stream of
 * DocumentNode objects. ElementEnumerator walks the content of the element the reader sits on and
 * hands recognised child elements to ElementParsers or FictionBookReader parse methods. When that
 * element carries a numeric count attribute, it brackets the output with ProgressInfo records.
 * ContentEnumerator reads a content element through a shared context object, emitting marker nodes
 * for titles, annotations and section ends, and relays the nodes of nested ReadChildren
 * enumerations. In both, state records where the next MoveNext resumes: 0 before the first call,
 * -1 while running or after the end, and positive values for each yield point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Xml;
using Fb2Library;

internal static partial class FictionBookReader
{
   private sealed partial class ElementEnumerator : IEnumerable<DocumentNode>, IEnumerator<DocumentNode>, IEnumerable, IEnumerator, System.IDisposable
   {
      /// <summary>
      /// Stores the starting state and the creating thread's managed id; MoveNext starts its work
      /// only when state is 0.
      /// </summary>
      [DebuggerHidden]
      public ElementEnumerator(int state)
      {
         this.state = state;
         this.threadId = Thread.CurrentThread.ManagedThreadId;
      }

      bool IEnumerator.MoveNext()
      {
         switch (this.state)
         {
            // On the first call the reader must already be on an element, or
            // InvalidFictionBookFormatException is thrown. The element's name is kept so its end
            // tag can be found. When the string-table attribute parses as an invariant integer, a
            // ProgressInfo with that RecordCount is yielded before any content; for example, "250"
            // gives RecordCount 250. Without a usable number, reading starts at once.
            case 0:
               this.state = -1;
               if (this.reader.NodeType != XmlNodeType.Element)
               {
                  throw new InvalidFictionBookFormatException(StringTable.Get(363270999));
               }
               this.elementName = this.reader.Name;
               this.numberText = this.reader.GetAttribute(StringTable.Get(363231053));
               if (!string.IsNullOrEmpty(this.numberText) && int.TryParse(this.numberText, NumberStyles.Integer, CultureInfo.InvariantCulture, out this.number))
               {
                  this.progressTarget = new ProgressInfo {RecordCount = this.number};
                  this.current = this.progressTarget;
                  this.state = 1;
                  return true;
               }
               break;
            // Resuming after the start progress or after any parsed element needs no cleanup, so
            // each of these states falls through into the read loop.
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
               this.state = -1;
               break;
            // State 10 follows the closing ProgressInfo, which is always the last item.
            case 10:
               this.state = -1;
               return false;
            default:
               return false;
         }

         // Each Read advances one node and descends into elements that are not recognised below,
         // so their children are still scanned. A recognised name goes to its parser with the
         // reader on that element, and wherever the parser leaves the reader decides what the next
         // Read sees.
         while (this.reader.Read())
         {
            switch (this.reader.NodeType)
            {
               case XmlNodeType.Element:
               {
                  string name = this.reader.Name;
                  if (name == StringTable.Get(363308334))
                  {
                     this.current = ElementParsers.ParseEntry(this.reader);
                     this.state = 2;
                     return true;
                  }
                  if (name == StringTable.Get(363271092))
                  {
                     this.current = ElementParsers.ParseItem(this.reader);
                     this.state = 3;
                     return true;
                  }
                  if (name == StringTable.Get(363295176))
                  {
                     this.current = ElementParsers.ParseGroup(this.reader);
                     this.state = 4;
                     return true;
                  }
                  if (name == StringTable.Get(363202808))
                  {
                     this.current = ElementParsers.ParseLink(this.reader);
                     this.state = 5;
                     return true;
                  }
                  if (name == StringTable.Get(363255445))
                  {
                     this.current = ElementParsers.ParseMark(this.reader);
                     this.state = 6;
                     return true;
                  }
                  if (name == StringTable.Get(363271045))
                  {
                     this.current = FictionBookReader.ParseRecord(this.reader);
                     this.state = 7;
                     return true;
                  }
                  if (name == StringTable.Get(363271058))
                  {
                     this.current = FictionBookReader.ParseNote(this.reader);
                     this.state = 8;
                     return true;
                  }
                  if (name == StringTable.Get(363271138))
                  {
                     this.current = FictionBookReader.ParseExtra(this.reader);
                     this.state = 9;
                     return true;
                  }
                  break;
               }
               case XmlNodeType.EndElement:
                  // The end tag is matched by an ordinal comparison with the starting element's
                  // name. The count text is parsed again into endNumber. If it parses, a
                  // ProgressInfo with Progress and RecordCount both equal to it is the final item,
                  // so "250" gives 250 of 250; otherwise enumeration simply stops.
                  if (string.Compare(this.reader.Name, this.elementName, StringComparison.Ordinal) == 0)
                  {
                     if (string.IsNullOrEmpty(this.numberText) || !int.TryParse(this.numberText, NumberStyles.Integer, CultureInfo.InvariantCulture, out this.endNumber))
                     {
                        return false;
                     }
                     this.endProgress = new ProgressInfo {Progress = this.endNumber, RecordCount = this.endNumber};
                     this.current = this.endProgress;
                     this.state = 10;
                     return true;
                  }
                  break;
            }
         }
         // If the input runs out before the end tag is seen, the sequence also ends, and no
         // closing progress is produced.
         return false;
      }

      DocumentNode IEnumerator<DocumentNode>.Current
      {
         [DebuggerHidden]
         get
         {
            return this.current;
         }
      }

      object IEnumerator.Current
      {
         [DebuggerHidden]
         get
         {
            return this.current;
         }
      }
   }

   private sealed partial class ContentEnumerator : IEnumerable<DocumentNode>, IEnumerator<DocumentNode>, IEnumerable, IEnumerator, System.IDisposable
   {
      [DebuggerHidden]
      public ContentEnumerator(int state)
      {
         this.state = state;
         this.threadId = Thread.CurrentThread.ManagedThreadId;
      }

      bool IEnumerator.MoveNext()
      {
         // handled is set before every normal return, so it stays false only when an exception
         // escapes; the finally block then disposes the enumerator.
         bool handled = false;
         try
         {
            bool inChildren = false;
            switch (this.state)
            {
               // On the first call, the URI and template attributes are applied to the context
               // only when both are non-empty, and the Uri must be absolute or its constructor
               // throws. The third attribute is stored whatever its value, including null.
               case 0:
                  this.state = -1;
                  this.uriText = this.context.reader.GetAttribute(StringTable.Get(363271153));
                  this.templateSource = this.context.reader.GetAttribute(StringTable.Get(363271117));
                  if (!string.IsNullOrEmpty(this.uriText) && !string.IsNullOrEmpty(this.templateSource))
                  {
                     this.context.baseUri = new Uri(this.uriText, UriKind.Absolute);
                     this.context.uriTemplate = new UriTemplate(this.templateSource);
                  }
                  this.context.extraAttribute = this.context.reader.GetAttribute(StringTable.Get(363261337));
                  break;
               // States 1 and 2 resume after a title or annotation marker. The children of that
               // element are then read through ReadChildren, and state 3 marks that
               // childEnumerator is active.
               case 1:
               case 2:
                  this.state = -1;
                  this.childEnumerator = this.context.ReadChildren(this.context.reader)
                                            .GetEnumerator();
                  this.state = 3;
                  inChildren = true;
                  break;
               // State 4 resumes inside an active child enumeration without reading further XML
               // first.
               case 4:
                  this.state = 3;
                  inChildren = true;
                  break;
               // After the ContentSection, the next call yields a CoverSection, and the call after
               // that returns to normal reading.
               case 5:
                  this.state = -1;
                  this.current = new CoverSection();
                  this.state = 6;
                  handled = true;
                  return true;
               case 6:
                  this.state = -1;
                  break;
               default:
                  handled = true;
                  return false;
            }

            while (true)
            {
               if (inChildren)
               {
                  // Child nodes are relayed one per call. Once the child enumeration is exhausted,
                  // FinishChildren runs and reading continues from wherever the children left the
                  // reader.
                  if (this.childEnumerator.MoveNext())
                  {
                     this.item = this.childEnumerator.Current;
                     this.current = this.item;
                     this.state = 4;
                     handled = true;
                     return true;
                  }
                  this.FinishChildren();
                  inChildren = false;
               }

               if (!this.context.reader.Read())
               {
                  break;
               }

               XmlNodeType nodeType = this.context.reader.NodeType;
               if (nodeType == XmlNodeType.Element)
               {
                  string name = this.context.reader.Name;
                  if (name == null)
                  {
                     continue;
                  }
                  if (name == StringTable.Get(363271131))
                  {
                     this.current = new TitleBlock();
                     this.state = 1;
                     handled = true;
                     return true;
                  }
                  if (name == StringTable.Get(363203861))
                  {
                     this.current = new AnnotationBlock();
                     this.state = 2;
                     handled = true;
                     return true;
                  }
                  // These six names start a child enumeration directly, with no marker node before
                  // it.
                  if (name == StringTable.Get(363204557)
                      || name == StringTable.Get(363204307)
                      || name == StringTable.Get(363321458)
                      || name == StringTable.Get(363270697)
                      || name == StringTable.Get(363270663)
                      || name == StringTable.Get(363270676))
                  {
                     this.childEnumerator = this.context.ReadChildren(this.context.reader)
                                               .GetEnumerator();
                     this.state = 3;
                     inChildren = true;
                  }
               }
               else if (nodeType == XmlNodeType.EndElement)
               {
                  // Closing this string-table element yields a ContentSection built from the
                  // context's section source, options and state; reading does not stop here.
                  if (this.context.reader.Name == StringTable.Get(363322238))
                  {
                     this.current = new ContentSection(this.context.sectionSource, this.context.sectionOptions, this.context.sectionState);
                     this.state = 5;
                     handled = true;
                     return true;
                  }
               }
            }
            handled = true;
            return false;
         }
         finally
         {
            if (!handled)
            {
               ((System.IDisposable)this).Dispose();
            }
         }
      }

      DocumentNode IEnumerator<DocumentNode>.Current
      {
         [DebuggerHidden]
         get
         {
            return this.current;
         }
      }

      object IEnumerator.Current
      {
         [DebuggerHidden]
         get
         {
            return this.current;
         }
      }
   }
}
