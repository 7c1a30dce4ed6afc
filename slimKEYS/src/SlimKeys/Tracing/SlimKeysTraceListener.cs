/*
 * Collects trace output into an in-memory buffer of UTF-16 text. Write, WriteLine, Flush and
 * ReadContent all serialize on one lock object. ReadContent flushes the writer and then decodes
 * the whole buffer. After Dispose, writes are dropped and ReadContent returns an empty string.
 */
using System.Diagnostics;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace AlneNex.SlimKeys.Tracing
{
	/// <summary>A custom <see cref="System.Diagnostics.TraceListener"/> to store the trace stream in memory.</summary>
	internal class SlimKeysTraceListener : TraceListener
	{
		private MemoryStream m_dataStream;
		private StreamWriter m_writer;
		
		private object m_lock = new object();
		
		
		public SlimKeysTraceListener() : base()
		{
			m_dataStream = new MemoryStream();
			// Stream and decoder both use UTF-16, and no byte order mark is written, so ReadContent
			// round-trips the written text.
			m_writer = new StreamWriter(m_dataStream, new UnicodeEncoding(false, false));
		}
		
		public string ReadContent()
		{
			lock (m_lock)
			{
				// Flush takes the same lock again, which is fine because Monitor locks are
				// reentrant, and it pushes buffered text into the stream before the copy.
				Flush();
				
				// The stream is null only after Dispose has run.
				if (m_dataStream == null)
					return string.Empty;
				
				return Encoding.Unicode.GetString(m_dataStream.ToArray());
			}
		}
		
		public override void Flush()
		{
			lock (m_lock)
			{
				if (m_writer != null)
				{
					m_writer.Flush();
				}
			}
			
			base.Flush();
		}

		public override void Write(string message)
		{
			lock (m_lock)
			{
				if (m_writer != null)
				{
					m_writer.Write(message);
				}
			}
		}

		public override void WriteLine(string message)
		{
			lock (m_lock)
			{
				if (m_writer != null)
				{
					m_writer.WriteLine(message);
				}
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (m_lock)
				{
					if (m_writer != null)
					{
						m_writer.Close();
						m_writer = null;
						// Clearing both fields marks the listener as closed for every other
						// member.
						m_dataStream = null;
					}
				}
			}
			
			base.Dispose(disposing);
		}
	}
}
