// Replacement of part of System.Runtime.WindowsRuntime, the .NET Framework bridge assembly that no registry serves:
// awaiting Windows Runtime operations, turning them into tasks and tasks into them. Only the members the parts call.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static TaskAwaiter GetAwaiter(this IAsyncAction source)
        {
            return source.AsTask().GetAwaiter();
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source)
        {
            return source.AsTask().GetAwaiter();
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source)
        {
            return source.AsTask().GetAwaiter();
        }

        public static Task AsTask(this IAsyncAction source)
        {
            return source.AsTask(CancellationToken.None);
        }

        public static Task AsTask(this IAsyncAction source, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<object>();
            Watch(source, cancellationToken);
            source.Completed = (info, status) => Complete(tcs, info, status, () => { info.GetResults(); return null; });
            return tcs.Task;
        }

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source)
        {
            return source.AsTask(CancellationToken.None);
        }

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<TResult>();
            Watch(source, cancellationToken);
            source.Completed = (info, status) => Complete(tcs, info, status, info.GetResults);
            return tcs.Task;
        }

        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source)
        {
            return source.AsTask(CancellationToken.None, null);
        }

        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source, CancellationToken cancellationToken)
        {
            return source.AsTask(cancellationToken, null);
        }

        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source, CancellationToken cancellationToken, IProgress<TProgress> progress)
        {
            var tcs = new TaskCompletionSource<TResult>();
            if (progress != null)
            {
                source.Progress = (info, value) => progress.Report(value);
            }
            Watch(source, cancellationToken);
            source.Completed = (info, status) => Complete(tcs, info, status, info.GetResults);
            return tcs.Task;
        }

        public static IAsyncOperation<TResult> AsAsyncOperation<TResult>(this Task<TResult> source)
        {
            return new TaskAsyncOperation<TResult>(source, null);
        }

        public static IAsyncAction AsAsyncAction(this Task source)
        {
            return new TaskAsyncAction(source, null);
        }

        /// <summary>
        /// The real bridge drops the token registration once the operation completes. Here the
        /// registration is never disposed, so the token keeps a reference to the operation.
        /// </summary>
        private static void Watch(IAsyncInfo source, CancellationToken cancellationToken)
        {
            if (cancellationToken.CanBeCanceled)
            {
                cancellationToken.Register(source.Cancel);
            }
        }

        private static void Complete<TResult>(TaskCompletionSource<TResult> tcs, IAsyncInfo info, AsyncStatus status, Func<TResult> results)
        {
            switch (status)
            {
                case AsyncStatus.Completed:
                    try
                    {
                        tcs.TrySetResult(results());
                    }
                    catch (Exception e)
                    {
                        tcs.TrySetException(e);
                    }
                    break;
                case AsyncStatus.Error:
                    tcs.TrySetException(info.ErrorCode ?? new InvalidOperationException("The operation failed."));
                    break;
                case AsyncStatus.Canceled:
                    tcs.TrySetCanceled();
                    break;
            }
        }
    }
}
