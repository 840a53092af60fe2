/*
 * Shape shared by HTTP requests and responses: a body stream, typed Content-Length and
 * Content-Type headers, a settable encoding and a header collection. Headers are added either
 * under an explicit name or by the header alone.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using HttpServer.Headers;

namespace HttpServer
{
    public interface IMessage : IEnumerable<IHeader>
	{
		#region Properties
		Stream Body { get; }
        NumericHeader ContentLength { get; }

        ContentTypeHeader ContentType { get; }

        Encoding Encoding { get; set; }

        IHeaderCollection Headers { get; }
        #endregion

        #region Methods
        void Add(string name, IHeader value);

        void Add(IHeader header);
        #endregion
    }
}
