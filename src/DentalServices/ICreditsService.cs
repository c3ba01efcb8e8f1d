using System;
using System.Threading.Tasks;

namespace DentalServices;

/// <summary>
/// Service for checking and keeping track of the DCS credits for the current user
/// </summary>
public interface ICreditsService : IDisposable
{
    /// <summary>
    /// Gets the last read total number of credits of the current user
    /// </summary>
    double TotalCredits { get; }

    /// <summary>
    /// The EventArgs carry no data, so handlers must read TotalCredits to get the new balance.
    /// </summary>
    event EventHandler<EventArgs> TotalCreditsChanged;

    /// <summary>
    /// Gets the total number of credits of the current user
    /// This method will cache the credits for a relatively short duration and run a re-read in the background
    /// This way, callers of this method receive a fast response while the cache will always be relatively up to date
    /// </summary>
    Task RefreshTotalCreditsAsync(bool forceUpdate, string reason);

    /// <summary>
    /// Only marks the credits to be updated and queues a task to do it in the background.
    /// This method call immediately returns and checks for indication in the background
    /// i.e. it is "fire and forget" and can be invoked without async
    /// </summary>
    void RefreshTotalCreditsAsyncSoon(string reason);
}
