using System;
using System.Net;

namespace HttpServer
{
	/// <summary>
	/// Exception used be the HTTP server.
	/// </summary>
	public class HttpException : Exception    
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HttpException"/> class.
		/// </summary>
		/// <param name="code">Status code.</param>
		/// <param name="errMsg">Reason to why it failed (will also be in the response).</param>
		public HttpException(HttpStatusCode code, string errMsg) 
			: base(errMsg)
		{
			// Code has a private setter, so the status cannot change after the exception is
			// constructed.
			Code = code;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HttpException"/> class.
		/// </summary>
		/// <param name="code">Status code.</param>
		/// <param name="errMsg">Reason to why it failed (will also be in the response).</param>
		/// <param name="inner">inner exception</param>
		protected HttpException(HttpStatusCode code, string errMsg, Exception inner) 
			: base(errMsg, inner)
		{
			// This overload is protected, so only derived exceptions can attach an inner cause.
			Code = code;
		}

		/// <summary>
		/// Gets the status code used in the HTTP response.
		/// </summary>
		public HttpStatusCode Code { get; private set; }
	}
}
