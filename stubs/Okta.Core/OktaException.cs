// Stand-in for Okta.Core (not served): an error answer of the Okta API, with its error code
// (E0000007 not found, E0000011 invalid token, ...), summary and causes.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Okta.Core
{
	public class OktaException : Exception
	{
		public OktaException(string errorCode, string errorSummary, string errorId, List<ErrorCause> errorCauses, int httpStatusCode)
			: base(errorSummary + " (" + errorCode + ")")
		{
			ErrorCode = errorCode;
			ErrorSummary = errorSummary;
			ErrorId = errorId;
			ErrorCauses = errorCauses;
			HttpStatusCode = httpStatusCode;
		}

		public string ErrorCode { get; private set; }

		public string ErrorSummary { get; private set; }

		public string ErrorId { get; private set; }

		public List<ErrorCause> ErrorCauses { get; private set; }

		public int HttpStatusCode { get; private set; }
	}

	public class ErrorCause
	{
		[JsonProperty("errorSummary")]
		public string ErrorSummary { get; set; }
	}
}
