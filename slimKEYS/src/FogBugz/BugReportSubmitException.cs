using System;
using System.Runtime.Serialization;
using System.Resources;

namespace FogBugz {
	/// <summary>
	/// Exception class that is thrown by BugReportForm if a crash report submission fails for some reason.
	/// </summary>
	[Serializable()]
	public class BugReportSubmitException : System.SystemException, ISerializable {
		/// <summary>
		/// Constructor intended for ISerializable support.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected BugReportSubmitException(SerializationInfo info,
			StreamingContext context) : base (info, context) {
		}

		/// <summary>
		/// Creates a new instance of BugReportSubmitException.
		/// </summary>
		/// <param name="resourceSource">Pass typeof(BugReportSubmitException) here to enable localization support.</param>
		/// <param name="resourceName">The name of the resource to use as the exception message.</param>
		/// <param name="innerException">(optional) The inner exception</param>
		public BugReportSubmitException(Type resourceSource,
		String resourceName, Exception innerException)
			: base(new ResourceManager(resourceSource).GetString(resourceName), innerException) {
		}

		/// <summary>
		/// Creates a new instance of BugReportSubmitException.
		/// </summary>
		/// <param name="resourceSource">Pass typeof(BugReportSubmitException) here to enable localization support.</param>
		/// <param name="resourceName">The name of the resource to use as the exception message.</param>
		public BugReportSubmitException(Type resourceSource, String resourceName)
			: base(new ResourceManager(resourceSource).GetString(resourceName)) {
		}

		/// <summary>
		/// Creates a new instance of BugReportSubmitException.
		/// </summary>
		/// <param name="message">The exception message.</param>
		/// <param name="innerException">(optional) The inner exception</param>
		public BugReportSubmitException(String message, Exception innerException)
			: base(message, innerException) {
		}

		/// <summary>
		/// Creates a new instance of BugReportSubmitException.
		/// </summary>
		/// <param name="message">The exception message.</param>
		public BugReportSubmitException(String message) : base(message) {
		}

		/// <summary>
		/// Creates a new instance of BugReportSubmitException.
		/// </summary>
		public BugReportSubmitException() : base() {
		}
	}
}
