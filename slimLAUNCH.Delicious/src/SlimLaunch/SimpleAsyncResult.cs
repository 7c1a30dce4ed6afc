/*
 * Carries the outcome of one asynchronous operation in the IAsyncResult pattern. A worker finishes
 * it with Complete or CompleteFailed, which store the value or exception, signal the wait handle
 * and then run the callback. The caller's state and a separate inner state travel with it for the
 * operation's own use.
 */
using System;
using System.Threading;

namespace AlneNex.SlimKeys.SlimLaunch
{
	internal class SimpleAsyncResult<TReturnValue, TInnerState> : IAsyncResult, IDisposable
	{
		private AsyncCallback m_callback;
		private object m_state;
		private TInnerState m_innerState;
		private TReturnValue m_returnValue;
		private Exception m_exception;
		private bool m_completed;
		private bool m_disposed;
		private object m_lock = new object();
		private AutoResetEvent m_completedEvent = new AutoResetEvent(false);

		public SimpleAsyncResult(AsyncCallback callback, object state, TInnerState innerState)
		{
			m_callback = callback;
			m_state = state;
			m_innerState = innerState;
		}

		#region Section: Public Members

		public Exception Exception
		{
			get { return m_exception; }
		}

		public TInnerState InnerState
		{
			get { return m_innerState; }
		}

		public TReturnValue ReturnValue
		{
			get { return m_returnValue; }
		}

		public void Complete()
		{
			Complete(null, default(TReturnValue));
		}

		public void Complete(TReturnValue returnValue)
		{
			Complete(null, returnValue);
		}

		public void CompleteFailed(Exception except)
		{
			Complete(except, default(TReturnValue));
		}

		private void Complete(Exception except, TReturnValue returnValue)
		{
			AsyncCallback localCallback;

			lock (this.m_lock)
			{
				// Only the first completion counts; later calls, and any after Dispose, are
				// ignored and run no callback.
				if (this.m_completed || this.m_disposed)
					return;

				this.m_exception = except;
				this.m_returnValue = returnValue;
				this.m_completed = true;
				this.m_completedEvent.Set();
				localCallback = this.m_callback;
			}

			// The callback runs outside the lock, on the completing thread, after the results are
			// stored.
			if (localCallback != null)
				localCallback(this);
		}

		#endregion

		#region Section: IAsyncResult Members

		public object AsyncState
		{
			get { return m_state; }
		}

		public WaitHandle AsyncWaitHandle
		{
			get { return m_completedEvent; }
		}

		public bool CompletedSynchronously
		{
			get { return false; }
		}

		public bool IsCompleted
		{
			get { return m_completed; }
		}

		#endregion

		#region Section: IDisposable Members

		public void Dispose()
		{
			lock (this.m_lock)
			{
				if (!this.m_disposed)
				{
					// Once the event is closed, AsyncWaitHandle can no longer be waited on.
					this.m_completedEvent.Close();
					this.m_disposed = true;
				}
			}
		}

		#endregion
	}
}
