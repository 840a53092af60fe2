/*
 * Serves stored books over HTTP under /downloads, either as stored or packed into an archive
 * format chosen by the request. Both routes look up the book's stored file name and extension by
 * numeric id, derive a download name for the Content-Disposition header, and confirm the storage
 * service holds the content. Reading that content is deferred until Nancy writes the response
 * body. The archive route hands the single book to 7-Zip through UpdateArchiveCallback, which
 * supplies the item's name, size, flags, times and content stream, and buffers the packed result
 * in memory before sending it.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Fb2Library.Entities;
using Fb2Library.Providers;
using Fb2Library.Services;
using VirtualFileSystem;
using VirtualFileSystem.SevenZip;
using Nancy;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using System.Runtime.InteropServices;

namespace Fb2Library.Httpd.Modules
{
    /// <summary>
    /// Модуль скачивания.
    /// </summary>
    [ExportNancyModule(typeof(DownloadsModule))]
    public class DownloadsModule : NancyModule
    {
        /// <summary>
        /// Подготовка имени файла, для исключения максимального количества проблем при скачивании книги.
        /// </summary>
        /// <param name="mimeDatabase">Поставщик информации о стандартных MIME-типах.</param>
        /// <param name="fileName">Имя файла.</param>
        /// <param name="extension">Расширение файла, которое отдается потребителю.</param>
        /// <returns>Новое имя файла.</returns>
        private static string AdjustFilename(IMimeDatabase mimeDatabase, string fileName, string extension)
        {
            // A null or empty extension returns the name unchanged, so no extension is forced onto
            // it.
            if (!string.IsNullOrEmpty(extension))
            {
                // Path.GetExtension includes the leading dot, so extension must carry one too for
                // the comparison to match. Example, assuming the MIME database knows ".zip":
                // "book.fb2.zip" with ".zip" is returned as is, while with ".fb2" the ".zip" is
                // stripped and then ".fb2" matches, giving "book.fb2".
                while (Path.HasExtension(fileName))
                {
                    string e = Path.GetExtension(fileName);
                    if (String.Compare(e, extension, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return fileName;
                    }
                    IMimeType mt = mimeDatabase.GetFileType(e);
                    // An extension the MIME database does not know ends the stripping, so it stays
                    // part of the name and the requested extension is appended after it.
                    if (mt == null)
                    {
                        break;
                    }
                    fileName = Path.ChangeExtension(fileName, null);
                }
                // Reached when no extension is left or an unknown one stopped the loop.
                return fileName + extension;
            }
            return fileName;
        }

        /// <summary>
        /// Класс обновления архива, утилизирует 7z.
        /// </summary>
        private class UpdateArchiveCallback : IProgress, IArchiveUpdateCallback
        {
            /// <summary>
            /// Поток с содержимым.
            /// </summary>
            private readonly Stream content;

            /// <summary>
            /// Имя файла содержимого.
            /// </summary>
            private readonly string filename;

            /// <summary>
            /// Инициализация класса.
            /// </summary>
            /// <param name="content">Поток с содержимым.</param>
            /// <param name="filename">Имя файла.</param>
            public UpdateArchiveCallback(Stream content, string filename)
            {
                // The stream is not disposed here; the caller's using block owns it and must keep
                // it open until UpdateItems returns.
                this.content = content;
                this.filename = filename;
            }

            /// <summary>
            /// Заглушка.
            /// </summary>
            /// <param name="total"></param>
            public void SetTotal(ulong total) { }

            /// <summary>
            /// Заглушка.
            /// </summary>
            /// <param name="completeValue"></param>
            public void SetCompleted(ref ulong completeValue) { }

            /// <summary>
            /// Назначение информации по индексу в архиве.
            /// </summary>
            /// <param name="index">Индекс.</param>
            /// <param name="newData">Новая информация.</param>
            /// <param name="newProperties">Новые свойства.</param>
            /// <param name="indexInArchive">Индекс в архиве.</param>
            public void GetUpdateItemInfo(int index, out int newData, out int newProperties, out uint indexInArchive)
            {
                // These flags mark the item as new data with new properties, not taken from an
                // existing archive. The same answer is given for any index, which suits the
                // single-item update the archive route requests.
                newData = 1;
                newProperties = 1;
                indexInArchive = uint.MaxValue;
            }

            /// <summary>
            /// Возвращает свойства элемента по индексу в архиве.
            /// </summary>
            /// <param name="index">Индекс.</param>
            /// <param name="propID">Идентификатор свойства.</param>
            /// <param name="value">Свойство как значение.</param>
            public void GetProperty(int index, ItemPropId propID, ref PropVariant value)
            {
                // Property ids not listed leave value as the caller passed it.
                switch (propID)
                {
                    case ItemPropId.kpidPath:
                        value.VarType = VarEnum.VT_BSTR;
                        // Only the last path segment becomes the item name, so no directory
                        // structure appears inside the archive.
                        value.pointerValue = Marshal.StringToBSTR(Path.GetFileName(filename));
                        break;

                    case ItemPropId.kpidSize:
                        value.VarType = VarEnum.VT_UI8;
                        // Stream.Length needs a seekable stream; a non-seekable content stream
                        // makes this throw NotSupportedException during packing.
                        value.longValue = (long)content.Length;
                        break;

                    case ItemPropId.kpidIsDir:
                    case ItemPropId.kpidIsAnti:
                        value.VarType = VarEnum.VT_BOOL;
                        // Zero as a VT_BOOL means false, so the item is a regular file and not a
                        // directory or deletion marker.
                        value.longValue = 0;
                        break;

                    case ItemPropId.kpidCTime:
                        value.VarType = VarEnum.VT_FILETIME;
                        // Creation, access and modification times all take the moment of packing,
                        // not any time stored with the book.
                        value.longValue = DateTime.Now.ToFileTime();
                        break;

                    case ItemPropId.kpidATime:
                        value.VarType = VarEnum.VT_FILETIME;
                        value.longValue = DateTime.Now.ToFileTime();
                        break;

                    case ItemPropId.kpidMTime:
                        value.VarType = VarEnum.VT_FILETIME;
                        value.longValue = DateTime.Now.ToFileTime();
                        break;
                }
            }

            /// <summary>
            /// Возвращает поток по индексу.
            /// </summary>
            /// <param name="index">Индекс.</param>
            /// <param name="inStream">Входной поток.</param>
            public void GetStream(int index, out ISequentialInStream inStream)
            {
                // Each call wraps the same content stream, so the callback serves a single item.
                inStream = new InStreamWrapper(content);
            }

            /// <summary>
            /// Заглушка.
            /// </summary>
            /// <param name="operationResult"></param>
            public void SetOperationResult(int operationResult) { }
        }

        /// <summary>
        /// Инициализация модуля скачивания.
        /// </summary>
        /// <param name="provider">Поставщик соединения с базой данных.</param>
        /// <param name="mimeDatabase">Поставщик информации о стандартных MIME-типах.</param>
        /// <param name="manager">Диспетчер виртуальной файловой системы.</param>
        /// <param name="serviceLocator">Поставщик доступа к сервисам.</param>
        /// <param name="sevenZipLibrary">Библиотека для работы с архивами.</param>
        public DownloadsModule(IConnectionProvider provider, IMimeDatabase mimeDatabase, IFileSystemManager manager, IServiceLocator serviceLocator, SevenZipLibrary sevenZipLibrary)
            : base("/downloads")
        {
            // The route accepts one to ten digits, but Convert.ToInt32 throws OverflowException
            // for values above int.MaxValue, such as 9999999999.
            Get["/book/(?<bookId>[\\d]{1,10})"] = x =>
            {
                // The connection is disposed when the handler returns; the deferred body below
                // does not use it.
                using (DbManager db = provider.CreateDbManager(provider.ConnectionString))
                {
                    int bookId = Convert.ToInt32((string)x.bookId);
                    Response response = new Response { StatusCode = HttpStatusCode.OK };
                    // Only id, file name and extension are projected; FirstOrDefault gives null
                    // when no row matches, which leads to the 404 at the end.
                    BookInfo bookInfo = (from b in db.GetTable<BookInfo>()
                                         where b.BookId == bookId
                                         select new BookInfo { BookId = b.BookId, FileName = b.FileName, Extension = b.Extension })
                        .FirstOrDefault();
                    if (bookInfo != null)
                    {
                        IMimeType mimeType = mimeDatabase.GetFileType(bookInfo.Extension);
                        // An unrecognised extension leaves ContentType unset by this code, but the
                        // download still proceeds.
                        if (mimeType != null)
                        {
                            response.ContentType = mimeType.Name;
                        }
                        if (!String.IsNullOrEmpty(bookInfo.FileName))
                        {
                            try
                            {
                                // A resolved name supplies BaseName for the header; a null result
                                // adds no Content-Disposition header at all.
                                IFileName fileName = manager.ResolveURI(bookInfo.FileName);
                                if (fileName != null)
                                {
                                    response.WithHeader("Content-Disposition", string.Format("attachment;filename={0}", fileName.BaseName));
                                }
                            }
                            catch (FileSystemException)
                            {
                                // When the stored name cannot be resolved, its plain file name is
                                // adjusted to the type's default extension, or left unchanged when
                                // the type is unknown.
                                string shortFileName = Path.GetFileName(bookInfo.FileName);
                                if (!String.IsNullOrEmpty(shortFileName))
                                {
                                    string defaultExtension = mimeType != null ? mimeType.DefaultExtension : null;
                                    response.WithHeader("Content-Disposition", string.Format("attachment;filename={0}", DownloadsModule.AdjustFilename(mimeDatabase, shortFileName, defaultExtension)));
                                }
                            }
                        }
                        IStorageService storageService = serviceLocator.GetInstance<IStorageService>();
                        // Checked before the body is attached, so missing content yields 404
                        // rather than a 200 with a failing body.
                        if (!storageService.IsBookExists(bookInfo))
                        {
                            return HttpStatusCode.NotFound;
                        }
                        // Runs after the handler has returned, when Nancy writes the body; the
                        // stream is opened there and disposed once copied.
                        response.Contents = s =>
                            {
                                using (Stream bt = storageService.GetBookContent(bookInfo))
                                {
                                    bt.CopyTo(s);
                                }
                            };
                        return response;
                    }
                    return HttpStatusCode.NotFound;
                }
            };

            Get["/book/(?<bookId>[\\d]{1,10})/{format}"] = x =>
            {
                using (DbManager db = provider.CreateDbManager(provider.ConnectionString))
                {
                    int bookId = Convert.ToInt32((string)x.bookId);
                    Response response = new Response { StatusCode = HttpStatusCode.OK };
                    // The format segment is looked up in the same way as a stored file extension.
                    IMimeType mimeType = mimeDatabase.GetFileType(x.format);
                    if (mimeType == null)
                    {
                        return HttpStatusCode.BadRequest;
                    }
                    response.ContentType = mimeType.Name;
                    // Guid.Empty means 7-Zip has no handler for this MIME type, so the request is
                    // rejected as 400.
                    Guid classId = SevenZipLibrary.GetClassIdFromMimeType(mimeType.Name);
                    if (classId == Guid.Empty)
                    {
                        return HttpStatusCode.BadRequest;
                    }
                    BookInfo bookInfo = (from b in db.GetTable<BookInfo>()
                                         where b.BookId == bookId
                                         select new BookInfo { BookId = b.BookId, FileName = b.FileName, Extension = b.Extension })
                        .FirstOrDefault();
                    if (bookInfo != null)
                    {
                        string outputFileName = null;
                        IMimeType srcType = mimeDatabase.GetFileType(bookInfo.Extension);
                        // The source type is required before any name is resolved because the
                        // fallback name needs its default extension.
                        if (srcType == null)
                        {
                            return HttpStatusCode.InternalServerError;
                        }
                        if (!String.IsNullOrEmpty(bookInfo.FileName))
                        {
                            try
                            {
                                IFileName fileName = manager.ResolveURI(bookInfo.FileName);
                                if (fileName != null)
                                {
                                    outputFileName = fileName.BaseName;
                                }
                            }
                            catch (FileSystemException)
                            {
                                // Fallback when resolving fails: plain file name with the source
                                // type's default extension, which also becomes the item name
                                // inside the archive.
                                outputFileName = DownloadsModule.AdjustFilename(mimeDatabase, Path.GetFileName(bookInfo.FileName), srcType.DefaultExtension);
                            }
                        }
                        IStorageService storageService = serviceLocator.GetInstance<IStorageService>();
                        if (!storageService.IsBookExists(bookInfo))
                        {
                            return HttpStatusCode.NotFound;
                        }
                        // Stays null when the stored file name is empty or ResolveURI returned
                        // null; checked after the existence test, so missing content still reports
                        // 404 first.
                        if (String.IsNullOrEmpty(outputFileName))
                        {
                            return HttpStatusCode.InternalServerError;
                        }
                        // The archive's default extension is appended to the item name; for
                        // example, if BaseName is "book.fb2" and that extension were ".zip", the
                        // client gets "book.fb2.zip" while the packed item stays "book.fb2".
                        response.WithHeader("Content-Disposition", string.Format("attachment;filename={0}", outputFileName + mimeType.DefaultExtension));
                        response.Contents = s =>
                        {
                            // A fresh archive object is created each time the body is written.
                            IOutArchive archive = sevenZipLibrary.CreateOutArchive(classId);
                            try
                            {
                                using (Stream bt = storageService.GetBookContent(bookInfo))
                                {
                                    // The whole archive is built in memory before any byte reaches
                                    // the client, so memory use grows with the book's packed size.
                                    using (MemoryStream result = new MemoryStream())
                                    {
                                        OutStreamWrapper resultStream = new OutStreamWrapper(result);
                                        // A count of 1 makes 7-Zip query the callback for a single
                                        // item, named by outputFileName.
                                        archive.UpdateItems(resultStream, 1, new UpdateArchiveCallback(bt, outputFileName));
                                        // Writing left the position at the end; without rewinding,
                                        // CopyTo would send an empty body.
                                        result.Seek(0, SeekOrigin.Begin);
                                        result.CopyTo(s);
                                    }
                                }
                            }
                            finally
                            {
                                // The archive is created per request and released here even if
                                // packing throws, so each request holds nothing past its body.
                                archive.Dispose();
                            }
                        };
                        return response;
                    }
                    return HttpStatusCode.NotFound;
                }
            };
        }
    }
}
