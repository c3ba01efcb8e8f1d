// Stand-in for the CAD program's long-operation helpers (DentalBaseDotNet): the watch dog that a running
// operation reports progress to and reads a user's cancel request from, and the exception for a user abort.
namespace DentalBaseDotNet;

/// <summary>
/// Counts the progress steps an operation reports and carries the cancel request of whoever watches it
/// (the CAD program sets <see cref="CancellationPending"/> when the user presses cancel). Thread-safe.
/// </summary>
public class AsyncOperationWatchDog
{
    private volatile bool _cancellationPending;
    private int _mainStepsDone;
    private int _subStepsDone;

    public bool CancellationPending
    {
        get => _cancellationPending;
        set => _cancellationPending = value;
    }

    public int MainStepsDone => Volatile.Read(ref _mainStepsDone);

    public int SubStepsDone => Volatile.Read(ref _subStepsDone);

    public void ProgressMainStepDone() => Interlocked.Increment(ref _mainStepsDone);

    public void ProgressSubStepDone() => Interlocked.Increment(ref _subStepsDone);
}

/// <summary>
/// The user broke off an operation. Deliberately not an <see cref="OperationCanceledException"/>: callers catch
/// both, one after the other.
/// </summary>
public class UserBreakException : Exception
{
    public UserBreakException() : base("The operation was cancelled by the user.")
    {
    }

    public UserBreakException(string message) : base(message)
    {
    }
}
