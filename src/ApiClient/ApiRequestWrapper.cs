/*
 * Pairs a value of type T with an optional ApiRequestError; Type reports the declared T, not the
 * runtime type.
 */
using System;

namespace RalvoNor.Addin.Excel.ApiClient
{
	internal class ApiRequestWrapper<T>

	{
		internal T WrappedData { get; set; }

		internal ApiRequestError Error { get; set; }

		internal Type Type
		{
			get { return typeof(T); }
		}

		internal ApiRequestWrapper(T data, ApiRequestError error = null)
		{
			WrappedData = data;
			Error = error;
		}
	}
}
