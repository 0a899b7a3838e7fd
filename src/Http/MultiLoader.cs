/*
 * Downloads URLs in parallel on thread pool workers, up to a capped number at a time. Prefetch
 * either starts a worker at once or queues the request. Each worker downloads through
 * Loader.SyncDownload, appends the result to a shared output list, and then takes the next queued
 * request itself. Results come back in completion order through GetNextFinished, which polls until
 * no worker is running and no output is left. The running-worker counter is shared by all three
 * paths and is changed only under the request-list lock, except for the reset on timeout.
 */
using System;
using System.Threading;
using ME.Ut;

namespace ME.Http
{
	/// <summary>
	/// MultiLoader.
	/// </summary>
	public class MultiLoader : IDisposable
	{
		/// <summary>
		/// Amount of finished requests
		/// </summary>
		public int FinishedCount
		{
			// Counts only downloads that succeeded and have not yet been collected;
			// GetNextFinished removes each result it returns.
			get {return arrOutputs.Count; }
		}


		/// <summary>
		/// Amount of requests in waiting queue
		/// </summary>
		public int WaitingCount
		{
			// Counts queued requests plus the workers currently running.
			get {return arrRequests.Count+nLoadingCount; }
		}
		
		
		/// <summary>
		/// TimeoutSeconds
		/// </summary>
		public int TimeoutSeconds
		{
			get{ return nTimeoutSecond; }
			set
			{
				// Values below 5 throw. The value is copied into each request when Prefetch runs,
				// so it affects only requests made later and the wait limit of GetNextFinished.
				if ( value < 5 )
					throw new ArgumentException();
				nTimeoutSecond = value;
			}
		}
		
				
		/// <summary>
		/// Request
		/// </summary>
		private class Request
		{
			/// <summary>
			/// Prefetch never sets arrContentTypes or bHeaderOnly, so every download passes null
			/// and false for them.
			/// </summary>
			public string strURL = null;
			public string[] arrContentTypes = null;
			public bool bHeaderOnly = false;
			public bool bArchive = false;
			public object objWorkingObject = null;
			public int nTimeoutSecond = 60;
			public bool bUseProxy = false;
		};


		/// <summary>
		/// Requests
		/// </summary>
		ME.Ut.MTSArrayList arrRequests = new ME.Ut.MTSArrayList();
		
		
		/// <summary>
		/// Outputs
		/// </summary>
		ME.Ut.MTSArrayList arrOutputs = new ME.Ut.MTSArrayList();


		/// <summary>
		/// LoadingThreads
		/// </summary>
		int nLoadingCount = 0;


		/// <summary>
		/// MaxLoadingThreadsCount
		/// </summary>
		int nMaxLoadingCount = 32;
		
		
		/// <summary>
		/// ThreadTimeout
		/// </summary>
		int nTimeoutSecond = 60;

		
		/// <summary>
		/// MultiLoader
		/// </summary>
		public MultiLoader()
		{
		}


		/// <summary>
		/// MultiLoader
		/// </summary>
		/// <param name="nMaxThreads"></param>
		public MultiLoader( int nMaxThreads )
		{
			// This can only lower the cap of 32: 8 gives 8, while 0, negative values or 100 keep
			// 32.
			if ( nMaxThreads > 0 && nMaxThreads < nMaxLoadingCount )
				nMaxLoadingCount = nMaxThreads;
		}
		
		
		/// <summary>
		/// Destructor
		/// </summary>
		~MultiLoader()
		{
			arrRequests.Clear();
			arrOutputs.Clear();
			Dispose();
		}
		
		
		/// <summary>
		/// IDisposable.Dispose
		/// </summary>
		public void Dispose()
		{
		}


		/// <summary>
		/// Prefetch
		/// </summary>
		/// <param name="strURL"></param>
		public void Prefetch( string strURL )
		{
			Prefetch( strURL, false, null );
		}
		
		
		/// <summary>
		/// Prefetch
		/// </summary>
		/// <param name="strURL"></param>
		/// <param name="bArchive"></param>
		/// <param name="objWorking"></param>
		public void Prefetch( string strURL, bool bArchive, object objWorking )
		{
			Prefetch( strURL, bArchive, objWorking, false );
		}

		
		/// <summary>
		/// Prefetch
		/// </summary>
		/// <param name="strURL"></param>
		/// <param name="bArchive"></param>
		/// <param name="objWorking"></param>
		/// <param name="bUseProxy"></param>
		public void Prefetch( string strURL, bool bArchive, object objWorking, bool bUseProxy )
		{
			string strArchivePath = null;
			if ( bArchive )
				strArchivePath = ME.Settings.Manager.PathInternetCache;

			Request req = new Request();
			req.strURL = strURL;
			req.objWorkingObject = objWorking;
			req.bArchive = bArchive;
			req.nTimeoutSecond = this.nTimeoutSecond;
			req.bUseProxy = bUseProxy;

			// Start; under the lock of the workers' hand-over, so no request waits with no worker left
			lock ( arrRequests )
			{
				if ( nLoadingCount < nMaxLoadingCount )
				{
					// The count is raised before the work item is queued, so a worker that has not
					// started yet still counts toward the cap and toward WaitingCount.
					Interlocked.Increment( ref this.nLoadingCount );
					ThreadPool.QueueUserWorkItem( new WaitCallback( LoadRequest ), req );
				}
				else
				{
					arrRequests.Add( req );
				}
			}
		}


		/// <summary>
		/// GetNextFinished
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		public bool GetNextFinished( out UrlContent content )
		{
			DateTime dtStart = DateTime.Now;
			// The deadline is fixed once per call. With the default 60 seconds, the method gives
			// up 80 seconds after it was called if no result arrives.
			DateTime dtLastSuccess = dtStart.AddSeconds( nTimeoutSecond + 20 );
			
			// A call with nothing prefetched returns false at once, because the count is zero and
			// the output list is empty.
			while ( nLoadingCount > 0 || arrOutputs.Count > 0 )
			{
				// Got some file
				content = (UrlContent)arrOutputs.GetFirstAndRemoveIt();
				if ( content != null )
					return true;

				// Timeout detection
				if ( dtLastSuccess < DateTime.Now && arrOutputs.Count == 0 )
				{
					// After a timeout the counter is zeroed, so later calls return false at once
					// even if a worker still finishes.
					nLoadingCount = 0;
					break;
				}
					
				// Polls every 10 ms instead of waiting on a signal.
				System.Threading.Thread.Sleep( 10 );
			}
			
			// Finished
			content = null;
			return false;
		}
		
		
		/// <summary>
		/// LoadRequest
		/// </summary>
		/// <param name="objParam"></param>
		private void LoadRequest( object objParam )
		{
			Request req = null;
			
			try
			{
				// Work
				req = objParam as Request;
				// All request settings were captured at Prefetch time, so a later change to
				// TimeoutSeconds does not reach a request that is already queued.
				UrlContent content = Loader.SyncDownload(
					req.strURL, 
					req.objWorkingObject, 
					req.arrContentTypes,
					req.bArchive, 
					req.bHeaderOnly,
					req.nTimeoutSecond,
					req.bUseProxy );

				// Write to output
				arrOutputs.Add( content );
			}
			catch ( Exception ex )
			{
				// A failed download adds nothing to the output list, so FinishedCount can end
				// lower than the number of URLs prefetched.
				System.Diagnostics.Debug.WriteLine( ex.Message );
			}
			finally
			{
				// A waiting request takes over this worker's count, which so stays above zero while
				// requests wait
				lock ( arrRequests )
				{
					req = (Request) arrRequests.GetFirstAndRemoveIt();
					if ( req == null )
						Interlocked.Decrement( ref nLoadingCount );
				}
			}

			// Next thread if any exists
			if ( req != null )
			{
				// The taken-over request keeps the incremented count, so the number of running
				// workers stays the same while the queue drains.
				ThreadPool.QueueUserWorkItem( new WaitCallback( LoadRequest ), req );
			}
		}

	};
}
