/*
 * Collects Excel asynchronous function calls into batches, sends each batch as one request through
 * the supplied batch runner, and then hands each call its own result. Run registers the call with
 * Excel-DNA, which receives an observable wrapping a TaskCompletionSource, and EnqueueAsyncCall
 * adds the call to the current batch under a lock. A batch is sent when it reaches the configured
 * size, when a call comes from another workbook, or when either timer fires. RunBatch caps the
 * number of requests in flight with a semaphore, and its continuations check the response against
 * the batch before completing, failing or cancelling every pending call.
 */
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.ApiClient;
using static RalvoNor.Addin.Excel.Facts.UDFDefinitions.FactIdentities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace RalvoNor.Addin.Excel.Facts
{
    internal class AsyncBatchUtil<T> where T : IFactResponse
    {
        #region Setup Concurrency/Batch Configuration                                          

        /// <summary>
        /// Zero is treated as unlimited by giving the semaphore 1073741823 slots. A positive value
        /// caps how many batch requests run at once.
        /// </summary>
        internal void SetFactBatchConcurrency()
        {
            int maxBatchConcurrency = ApiFactRequestSettings.MaxBatchConcurrency;

            if (maxBatchConcurrency < 0)
            {
                throw new ArgumentOutOfRangeException("maxBatchConcurrency", "Max batch concurrency must be positive");
            }

            if (maxBatchConcurrency == 0)
            {
                _queueLock = new System.Threading.SemaphoreSlim(1073741823);
            }
            else
            {
                _queueLock = new System.Threading.SemaphoreSlim(maxBatchConcurrency);
            }

        }

        /// <summary>
        /// A size of 1 is accepted and sends every call on its own as soon as it is enqueued.
        /// </summary>
        internal void SetFactBatchSize()
        {
            var maxBatchSize = ApiFactRequestSettings.MaxBatchSize;

            if (maxBatchSize < 1)
            {
                throw new ArgumentOutOfRangeException("maxBatchSize", "Max batch size must be greater than 1");
            }

            _maxBatchSize = maxBatchSize;
        }

        /// <summary>
        /// The small timer is one-shot and is restarted on every enqueued call, so it fires only
        /// after a quiet gap of this length.
        /// </summary>
        internal void SetSmallBatchTimer()
        {
            var smallBatchTimeout = ApiFactRequestSettings.SmallBatchTimeout;

            if (smallBatchTimeout.TotalMilliseconds < 1)
            {
                throw new ArgumentOutOfRangeException("smallBatchTimeout", "Small Batch Timeout must be greater than 1 millisecond");
            }

            _smallBatchTimer = new System.Timers.Timer(smallBatchTimeout.TotalMilliseconds);
            _smallBatchTimer.AutoReset = false;
            _smallBatchTimer.Elapsed += SmallTimerElapsed;
        }

        /// <summary>
        /// The big timer is also one-shot but is started only when it is not already running, so it
        /// bounds how long a batch waits while new calls keep restarting the small timer. Example:
        /// with 50 ms and 500 ms and a call every 30 ms, the small timer never fires and the big
        /// one sends the batch 500 ms after its first call.
        /// </summary>
        internal void SetBigBatchTimer()
        {
            var bigBatchTimeout = ApiFactRequestSettings.BigBatchTimeout;

            if (bigBatchTimeout.TotalMilliseconds < 1)
            {
                throw new ArgumentOutOfRangeException("bigBatchTimeout", "Big Batch Timeout must be greater than 1 millisecond");
            }

            _bigBatchTimer = new System.Timers.Timer(bigBatchTimeout.TotalMilliseconds);
            _bigBatchTimer.AutoReset = false;
            _bigBatchTimer.Elapsed += BigTimerElapsed;
        }

        #endregion

        /// <summary>
        /// Each slot is taken in RunBatch before the request is made and released by the request's
        /// second continuation.
        /// </summary>
        private System.Threading.SemaphoreSlim _queueLock;
        private int _maxBatchSize;
        /// <summary>
        /// Guards every swap of _currentBatch, whether it is made by enqueuing callers or by timer
        /// handlers.
        /// </summary>
        private readonly object _lock = new object();

        private readonly Func<AsyncBatch, ApiProcess, Task<ApiRequestTypeWrapper<FactBatchResponse<T>>>> _batchRunner;
        private Timer _smallBatchTimer;
        private Timer _bigBatchTimer;

        /// <summary>
        /// Once handed to RunBatch, a batch is replaced rather than cleared, so later callers never
        /// add to a batch that has already been sent.
        /// </summary>
        private AsyncBatch _currentBatch;

        public AsyncBatchUtil(Func<AsyncBatch, ApiProcess, Task<ApiRequestTypeWrapper<FactBatchResponse<T>>>> batchRunner)
        {
            if (batchRunner == null)
            {
                throw new ArgumentNullException("batchRunner");
            }

            _batchRunner = batchRunner;

            // Built before the settings are read. With no caller info it takes the active
            // workbook's name, so a first call from any other workbook sends this empty batch off,
            // and RunBatch ignores it.
            _currentBatch = new AsyncBatch();
            SetFactBatchConcurrency();
            SetFactBatchSize();
            SetSmallBatchTimer();
            SetBigBatchTimer();

        }

        /// <summary>
        /// One pending cell calculation. Its result arrives through TaskCompletionSource and is
        /// matched to the response by RequestId.
        /// </summary>
        public class AsyncCall
        {
            public FactUdfNameEnum FunctionName { get; private set; }
            public object[] Arguments { get; private set; }
            public string RequestId { get; private set; }
            internal TaskCompletionSource<object> TaskCompletionSource;

            public AsyncCall(TaskCompletionSource<object> taskCompletion, FactUdfNameEnum functionUdfName, object[] args, string requestId)
            {
                RequestId = requestId;
                TaskCompletionSource = taskCompletion;
                FunctionName = functionUdfName;
                Arguments = args;
            }
        }

        public class AsyncBatch
        {
            public string ProcessId { get; private set; }

            public FunctionCallerObject CallerInfo { get; set; }

            public List<AsyncCall> Batch { get; set; }

            /// <summary>
            /// ProcessId is a fresh GUID without dashes for each batch and is passed to the
            /// ApiProcess that RunBatch creates.
            /// </summary>
            public AsyncBatch(FunctionCallerObject callerInfo = null)
            {
                ProcessId = Guid.NewGuid().ToString().Replace("-", "");
                Batch = new List<AsyncCall>();

                if (callerInfo == null)
                {
                    callerInfo = new FunctionCallerObject()
                    {
                        WorkbookName = AddIn.GetActiveWorkbook().Name
                    };
                }

                CallerInfo = callerInfo;
            }
        }

        /// <summary>
        /// Adapts a task to Excel-DNA's observable. Creating it registers the request in the
        /// application's ProcessingFunctions, and disposing the subscription removes it again.
        /// </summary>
        public class TaskExcelObservable : IExcelObservable
        {
            private readonly Task<object> _task;
            private readonly string _requestId;
            private readonly string _workbookName;

            public TaskExcelObservable(Task<object> task, string requestId, string workbookName)
            {
                _task = task;
                _requestId = requestId;
                _workbookName = workbookName;

                var isa = AddIn.GetRalvoNorApplication();
                isa.ProcessingFunctions.Add(requestId, workbookName);
            }

            /// <summary>
            /// A task that has already finished is reported at once on the subscribing thread. Any
            /// other status attaches a continuation that later reports the final outcome, passing
            /// only the first inner exception of a fault.
            /// </summary>
            public IDisposable Subscribe(IExcelObserver observer)
            {
                // Set up notification if not already completed
                switch (_task.Status)
                {
                    case TaskStatus.RanToCompletion:
                        observer.OnNext(_task.Result);
                        observer.OnCompleted();
                        break;
                    case TaskStatus.Faulted:
                        observer.OnError(_task.Exception.InnerException);
                        break;
                    case TaskStatus.Canceled:
                        observer.OnError(new TaskCanceledException(_task));
                        break;
                    default:
                        _task.ContinueWith(t =>
                        {
                            switch (t.Status)
                            {
                                case TaskStatus.RanToCompletion:
                                    observer.OnNext(t.Result);
                                    observer.OnCompleted();
                                    break;
                                case TaskStatus.Faulted:
                                    observer.OnError(t.Exception.InnerException);
                                    break;
                                case TaskStatus.Canceled:
                                    observer.OnError(new TaskCanceledException(t));
                                    break;
                            }
                        });
                        break;
                }
                return new DefaultDisposable(_requestId, _workbookName);
            }

            #region Cleanup

            private sealed class DefaultDisposable : IDisposable
            {
                private readonly string _requestId;
                private readonly string _workbookName;

                public DefaultDisposable(string requestId, string workbookName)
                {
                    _requestId = requestId;
                    _workbookName = workbookName;
                }

                /// <summary>
                /// As excel will go through the xll add-in binary looking for alignment between the
                /// requestId it gave to AsyncExecute and the request id added in the xll's ExcelObservable
                /// once it is no longer needed, it will call dispose, in which we can then clear the function
                /// from being processed
                /// </summary>
                public void Dispose()
                {
                    var isa = AddIn.GetRalvoNorApplication();
                    isa.ProcessingFunctions.Remove(_requestId, _workbookName);
                }
            }

            #endregion Cleanup

        }

        /// <summary>
        /// Excel-DNA keys the observable by the function name and argument values. Each time it
        /// invokes the delegate, a fresh TaskCompletionSource and request id are created for that
        /// call.
        /// </summary>
        public object Run(string workbookName, FactUdfNameEnum functionUdfName, params object[] args)
        {
            // Now return the Observable Excel Data Source
            return ExcelAsyncUtil.Observe(functionUdfName.ToString(), args, delegate
            {
                // Create a task
                var tcs = new TaskCompletionSource<object>();

                string requestId = Guid.NewGuid().ToString().Replace("-", "");

                // Enqueue the work to generate the data for the cell
                EnqueueAsyncCall(tcs, functionUdfName, args, requestId, new FunctionCallerObject() { WorkbookName = workbookName });

                // Return the Task wrapped up as an IExcelObservable
                return new TaskExcelObservable(tcs.Task, requestId, workbookName);

            });

        }

        #region PrivateMethods

        /// <summary>
        /// Adds to batch and will automatically run when batch is ready, or when timeout is reached
        /// </summary>
        private void EnqueueAsyncCall(TaskCompletionSource<object> taskCompletion, FactUdfNameEnum functionName, object[] args, string requestId, FunctionCallerObject callerInfo)
        {
            lock (_lock)
            {
                // FunctionCallerObject's != compares workbook names, so a call from another
                // workbook queues the existing batch before the new call is added.
                if (_currentBatch.CallerInfo != callerInfo)
                {
                    // send currently builing batch for processing
                    ThreadPool.QueueUserWorkItem(state => RunBatch((AsyncBatch)state), _currentBatch);
                    _currentBatch = new AsyncBatch(callerInfo);
                    _smallBatchTimer.Stop();
                    _bigBatchTimer.Stop();
                }
                _currentBatch.Batch.Add(new AsyncCall(taskCompletion, functionName, args, requestId));

                // Reaching the size limit sends the batch at once on the thread pool and starts an
                // empty one for the same workbook. The timers are stopped because they were timing
                // the batch just sent.
                if (_currentBatch.Batch.Count >= _maxBatchSize)
                {
                    ThreadPool.QueueUserWorkItem(state => RunBatch((AsyncBatch)state), _currentBatch);
                    _currentBatch = new AsyncBatch(callerInfo);
                    _smallBatchTimer.Stop();
                    _bigBatchTimer.Stop();
                }
                else
                {
                    // Stopping and then starting the small timer restarts its countdown, while the
                    // big timer keeps counting from when it was started.
                    _smallBatchTimer.Stop();
                    if (!_bigBatchTimer.Enabled)
                    {
                        _bigBatchTimer.Start();
                    }
                    if (!_smallBatchTimer.Enabled)
                    {
                        _smallBatchTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It stops the big timer because the batch that timer was
        /// timing is sent here, then swaps batches under the lock and sends the old one on this
        /// thread.
        /// </summary>
        private void SmallTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (_bigBatchTimer.Enabled)
            {
                _bigBatchTimer.Stop();
            }

            AsyncBatch batch;

            // Create a new batch for future callers
            lock (_lock)
            {
                batch = _currentBatch;
                _currentBatch = new AsyncBatch(batch.CallerInfo);
            }

            RunBatch(batch);
        }

        /// <summary>
        /// Leaves the small timer running. If it fires later, it sends whatever batch is current at
        /// that point, and RunBatch ignores an empty one.
        /// </summary>
        private void BigTimerElapsed(object sender, ElapsedEventArgs e)
        {
            AsyncBatch batch;

            // Create a new batch for future callers
            lock (_lock)
            {
                batch = _currentBatch;
                _currentBatch = new AsyncBatch(batch.CallerInfo);
            }

            RunBatch(batch);
        }

        /// <summary>
        /// An empty batch returns before any semaphore slot is taken. Wait blocks the calling pool
        /// or timer thread until a slot frees, so with a concurrency of 2 a third batch waits until
        /// one of the two running requests ends.
        /// </summary>
        private void RunBatch(AsyncBatch batch)
        {
            if (batch.Batch.Count == 0)
            {
                return;
            }

            // Each slot is released in the second continuation, which runs however the request
            // ends.
            _queueLock.Wait();

            var process = new ApiProcess(AddIn.GetRalvoNorApplication(), batch.CallerInfo.WorkbookName, batch.ProcessId);
            // The first continuation is bound to this token, so once the process is cancelled it
            // does not run if it has not started yet, and the second continuation completes the
            // calls instead.
            var token = process.BatchCancellationTokenSource.Token;
            var request = _batchRunner(batch, process);

            request.ContinueWith(t =>
            {

                try
                {
                    // Reading t.Result on a faulted request throws as well, so a failed request
                    // also reaches the catch and fails every call with that exception.
                    if (t.Result.WrappedData == null || t.Result.WrappedData.Results == null)
                    {
                        throw new InvalidOperationException("No result from processing batch against web api!");
                    }

                    // If an exception occured, or a message needs to be sent to the user
                    // the sequence of events in excel stops here
                    t.Result.WrappedData.Message?.HandleMessage();

                    var results = t.Result.WrappedData.Results;

                    // With request ids unique per call, the count check plus set equality means
                    // every call has exactly one matching result, which the Single below depends
                    // on.
                    if (results.Count != batch.Batch.Count)
                    {
                        throw new InvalidOperationException($"Batch result size incorrect. Batch Count: {batch.Batch.Count}, Result Count: {results.Count}");
                    }

                    var batchRequestIds = new HashSet<string>(batch.Batch.Select(c => c.RequestId));

                    var resultRequestIds = new HashSet<string>(results.Select(r => r.RequestId));

                    if (!batchRequestIds.SetEquals(resultRequestIds))
                    {
                        throw new InvalidOperationException($"Mismatched RequestIds in batch. Extra RequestIds in request: [{string.Join(", ", resultRequestIds.Where(r => !batchRequestIds.Contains(r)))}], extra RequestIds in response: [{string.Join(", ", batchRequestIds.Where(r => !resultRequestIds.Contains(r)))}]");
                    }

                    foreach (var asyncCall in batch.Batch)
                    {
                        // SetResult throws if the second continuation has already completed this
                        // call. Control then moves to the catch, which uses TrySetException so the
                        // remaining calls still finish.
                        asyncCall.TaskCompletionSource.SetResult(results.Single(r => r.RequestId == asyncCall.RequestId).WrapMe());
                    }

                    process.RemoveProcess(AddIn.GetRalvoNorApplication());
                }
                catch (Exception x)
                {
                    foreach (var asyncCall in batch.Batch)
                    {
                        // All calls share the one exception; a call already completed in the loop
                        // above keeps its result.
                        asyncCall.TaskCompletionSource.TrySetException(x);
                    }

                    process.RemoveProcess(AddIn.GetRalvoNorApplication());
                }

            }, token);

            request.ContinueWith(t =>
            {
                // The slot is released first, whatever the outcome, so it frees even when the
                // first continuation was cancelled.
                _queueLock.Release();

                // Calls the first continuation already completed keep their results; a request
                // that failed after the cancellation hands its exception to the rest.
                if (process.IsCancellationRequested)
                {
                    foreach (var asyncCall in batch.Batch)
                    {
                        // A faulted request passes on its first inner exception; otherwise each
                        // call still pending gets the wrapper's ApiProcessError as its value.
                        if (t.IsFaulted)
                            asyncCall.TaskCompletionSource.TrySetException(t.Exception.InnerException);
                        else
                            asyncCall.TaskCompletionSource.TrySetResult(t.Result.ApiProcessError);
                    }
                }

            });

        }

        #endregion
    }
}
