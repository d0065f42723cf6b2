namespace LicenseCommunication
{
	/// <summary>
	/// Error codes for License Communication class.
	/// </summary>
	public enum ErrorCode
	{
        /// <summary>
        /// Request was successfully completed
        /// </summary>
        SUCCESS = 0,
		/// <summary>
		/// At least one required parameter in request was missing.
		/// </summary>
		INVALID_REQUEST_DATA = -1,
		/// <summary>
		/// Some internal error happened during connection to an authorization server.
		/// </summary>
		INTERNAL_ERROR = -2,
		/// <summary>
		/// Internal error happened inside eRegistration server.
		/// Client may try to connect again after a while.
		/// </summary>
		RETRY = -4,
		/// <summary>
		/// Failed to connect to authorization server.
		/// </summary>
		FAILED_TO_CONNECT_SERVER = -5,
		/// <summary>
		/// An error happened inside eRegitration server.
		/// It doesn't make sence to try again.
		/// </summary>
		FATAL_ERROR = -6,
		/// <summary>
		/// Failed to parse a response from eRegistration server.
		/// </summary>
		FAILED_TO_LOAD_SOAP_RETURN = -7,
		/// <summary>
		/// Failed to get a license from a response from Registration server.
		/// </summary>
		FAILED_TO_RETRIEVE_LICENSE_TEXT = -8,
		/// <summary>
		/// Failed to send a request to Registration server.
		/// </summary>
		FAILED_TO_POST_SOAP_MESSAGE = -9,
		/// <summary>
		/// Failed to compose a SOAP message.
		/// </summary>
		FAILED_TO_COMPOSE_SOAP_REQUEST = -10,
		/// <summary>
		/// Error in respond SOAP message from server.
		/// </summary>
		SOAP_ERROR = -11,
	}
}
