// Replacement of part of System.Runtime.WindowsRuntime (no registry serves it): a task seen as a Windows Runtime
// asynchronous action or operation, as AsAsyncOperation, AsAsyncAction and AsyncInfo.Run hand it out.
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace System.Runtime.InteropServices.WindowsRuntime
{
    internal abstract class TaskAsyncInfo : IAsyncInfo
    {
        private static int lastId;
        private readonly CancellationTokenSource cancellation;

        protected TaskAsyncInfo(Task task, CancellationTokenSource cancellation)
        {
            Task = task;
            this.cancellation = cancellation;
            Id = (uint)Interlocked.Increment(ref lastId);
        }

        protected Task Task { get; }

        public uint Id { get; }

        public AsyncStatus Status
        {
            get
            {
                if (Task.IsCanceled) return AsyncStatus.Canceled;
                if (Task.IsFaulted) return AsyncStatus.Error;
                return Task.IsCompleted ? AsyncStatus.Completed : AsyncStatus.Started;
            }
        }

        public Exception ErrorCode
        {
            get { return Task.IsFaulted ? Task.Exception.InnerException : null; }
        }

        public void Cancel()
        {
            cancellation?.Cancel();
        }

        public void Close()
        {
        }

        // Runs the handler once the task ends, or at once when it has ended already.
        protected void WhenDone(Action handler)
        {
            Task.ContinueWith(t => handler(), TaskContinuationOptions.ExecuteSynchronously);
        }
    }

    internal sealed class TaskAsyncAction : TaskAsyncInfo, IAsyncAction
    {
        private AsyncActionCompletedHandler completed;

        public TaskAsyncAction(Task task, CancellationTokenSource cancellation) : base(task, cancellation)
        {
        }

        public AsyncActionCompletedHandler Completed
        {
            get { return completed; }
            // Here and in TaskAsyncOperation, every assignment queues one more run of the handler,
            // while the Windows Runtime adapter throws when Completed is set a second time.
            set
            {
                completed = value;
                WhenDone(() => value?.Invoke(this, Status));
            }
        }

        public void GetResults()
        {
            Task.GetAwaiter().GetResult();
        }
    }

    internal sealed class TaskAsyncOperation<TResult> : TaskAsyncInfo, IAsyncOperation<TResult>
    {
        private AsyncOperationCompletedHandler<TResult> completed;

        public TaskAsyncOperation(Task<TResult> task, CancellationTokenSource cancellation) : base(task, cancellation)
        {
        }

        public AsyncOperationCompletedHandler<TResult> Completed
        {
            get { return completed; }
            set
            {
                completed = value;
                WhenDone(() => value?.Invoke(this, Status));
            }
        }

        public TResult GetResults()
        {
            return ((Task<TResult>)Task).GetAwaiter().GetResult();
        }
    }

    public static class AsyncInfo
    {
        public static IAsyncAction Run(Func<CancellationToken, Task> taskProvider)
        {
            var cancellation = new CancellationTokenSource();
            return new TaskAsyncAction(taskProvider(cancellation.Token), cancellation);
        }

        public static IAsyncOperation<TResult> Run<TResult>(Func<CancellationToken, Task<TResult>> taskProvider)
        {
            var cancellation = new CancellationTokenSource();
            return new TaskAsyncOperation<TResult>(taskProvider(cancellation.Token), cancellation);
        }
    }
}
