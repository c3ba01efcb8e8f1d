namespace DentalConfig.Utils.Threading.Tasks;

public static class TaskExtensions
{
    /// <summary> Lets the task run on without waiting for it; should it fail, the failure is reported (hidden) under <paramref name="name"/>. </summary>
    public static void Forget(this Task task, string name)
        => task.ContinueWith(t => ErrorReporting.HandleException(new Exception(name, t.Exception), hidden: true),
            CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
}
