/*
 * Keeps a cached credit total from the web portal backend and raises TotalCreditsChanged when it
 * changes. A timer, a forced call or a "soon" request all funnel into RefreshTotalCreditsAsync,
 * which throttles by the time of the last query and stores NaN whenever a query fails.
 * RefreshTotalCreditsAsyncSoon also backdates that timestamp so that the next unforced call can
 * query again after only RefreshIntervalSoon.
 */
using DentalConfig;
using DentalConfig.Utils;
using DentalConfig.Utils.Benchmarks;
using DentalConfig.Utils.Threading.Tasks;
using DentalData.Config;
using welnodor.Maintenance;
using Exocad.WebPortalClient;
using Exocad.WebPortalClient.Models;
using Grpc.Core;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace DentalServices.Remote;

/// <summary>
/// Service, that queries for the current total credits amount from the remote backend.
/// </summary>
public class RemoteCreditsService : ICreditsService, IDisposable
{
    /// <summary>
    /// Null until the first query passes the guards; it is set before the remote call, so failed
    /// queries also count for throttling.
    /// </summary>
    private DateTimeOffset? _lastTotalCreditsQuery;
    private Timer? _refreshTimer;

    /// <inheritdoc/>
    public void Dispose()
    {
        // The setter disposes the timer and clears it, so the following dispose finds null.
        RefreshAutomatically = false;
        _refreshTimer?.Dispose();
    }

    /// <inheritdoc/>
    public event EventHandler<EventArgs>? TotalCreditsChanged;

    /// <inheritdoc/>
    public double TotalCredits { get => _totalCredits; }

    /// <inheritdoc/>
    public TimeSpan RefreshInterval { get; set; } = ApplicationSettings.CloudBackendConnectivityTotalCreditsRefreshInterval;

    /// <inheritdoc/>
    public TimeSpan RefreshIntervalSoon { get; set; } = ApplicationSettings.CloudBackendConnectivityTotalCreditsRefreshIntervalSoon;
    
    /// <summary>
    /// NaN means unknown: never fetched, or the last query failed.
    /// </summary>
    private double _totalCredits = double.NaN;

    /// <summary>
    /// Initializes a new instance of the <see cref="RemoteCreditsService"/> class.
    /// </summary>
    public RemoteCreditsService()
    {
        // A zero or negative interval leaves periodic refresh off.
        RefreshAutomatically = RefreshInterval.Ticks > 0;
    }

    /// <inheritdoc/>
    public bool RefreshAutomatically
    {
        // Reports true only while a timer exists, so setting true with a non-positive interval
        // still reads back false.
        get => _refreshTimer != null;
        set
        {
            _refreshTimer?.Dispose();
            _refreshTimer = null;

            if (value)
            {
                if (RefreshInterval.Ticks > 0)
                {
                    // Fires first after one full interval; the callback takes the unforced "soon"
                    // path, so it still goes through the throttle.
                    _refreshTimer = new Timer(_ => RefreshTotalCreditsAsyncSoon("PeriodicRefresh"), null, RefreshInterval, RefreshInterval);
                }
            }
        }
    }

    /// <inheritdoc/>
    public async Task RefreshTotalCreditsAsync(bool forceUpdate, string reason)
    {
        if (!ApplicationSettings.CloudBackendConnectivityTotalCreditsAPIEnabled) return;

        // Returning here leaves both the value and the last query time unchanged.
        if (!DentalServiceFactory.IsBackendOnline || WebPortalService.Current?.IsUserLoggedIn() != true) return;

        var now = DateTimeOffset.UtcNow;

        var dontUpdateForSomeTime = _lastTotalCreditsQuery.HasValue && now - _lastTotalCreditsQuery < RefreshInterval;
        var dontUpdateSoon = _lastTotalCreditsQuery.HasValue && now - _lastTotalCreditsQuery < RefreshIntervalSoon;

        // With an interval of 10 minutes and a soon interval of 1 minute, a known value is kept
        // for 10 minutes, but a NaN value is retried after 1 minute.
        if (!forceUpdate && dontUpdateForSomeTime && (double.IsNaN(_totalCredits) == false || dontUpdateSoon))
            return;

        var totalCreditsBefore = _totalCredits;
        _lastTotalCreditsQuery = now;

        double newTotalCredits = TotalCredits;

        using BenchmarkToken bt = new("RefreshTotalCreditsAsync");

        try
        {
            ErrorReporting.AddSessionEventForDentalCADRPC("RefreshTotalCreditsAsync", false, reason: reason);

            SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_GetTotalCredits.Started");

            // The caller's reason only goes into the session events; the call itself passes no
            // cancellation token.
            var result = await WebPortalService.Current.CloudOperations.GetTotalCreditsAsync(CancellationToken.None).ConfigureAwait(false);

            if (result.IsSuccess() && !double.IsNaN(result.TotalCredits))
            {
                newTotalCredits = result.TotalCredits;
                // Logs 42.5 as "42.50" and 150 as "100+".
                var creditsText = newTotalCredits >= 100 ? "100+" : newTotalCredits.ToString("F2");
                ErrorReporting.AddSessionEventForDentalCADRPC("RefreshTotalCreditsAsyncSuccess(Credits=" + creditsText + ")", false, reason: reason);
                SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_GetTotalCredits.Success");

                // 0.1 credits or less counts as no credits in the usage statistics.
                if (newTotalCredits <= 0.1)
                    SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_GetTotalCredits.SuccessButNoCredits");
            }
            else if (result.Exception != null)
            {
                ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError("RefreshTotalCreditsAsyncWithException(Exception=" + ExceptionHelper.GetExceptionMessageIncludingInnerExceptions(result.Exception) + ")", reason: reason);
                SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_GetTotalCredits.Failed");
                newTotalCredits = double.NaN;
            }
            else
            {
                ErrorReporting.AddSessionEventForDentalCADRPCMissingResultError("RefreshTotalCreditsAsync", reason: reason);
                SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_GetTotalCredits.Failed");
                newTotalCredits = double.NaN;
            }
        }
        catch (Exception ex) when (ex.IsOperationCancelledExceptionOrSimilarCause() || ex is TimeoutException || ex is RpcException)
        {
            newTotalCredits = double.NaN;
            Trace.WriteLine($"CloudBackendStatus: RefreshTotalCreditsAsync exited with an exception: {ex}");
        }
        catch (Exception ex)
        {
            ErrorReporting.AddSessionEventForDentalCADRPC("RefreshTotalCreditsAsyncFailed", false, reason: reason);
            SolverenAppInfo.StatisticsLogUsage("DentalCADRPC_GetTotalCredits.Failed");
            newTotalCredits = double.NaN;

            // Report exception.
            ErrorReporting.HandleException(ex, true);
        }
        finally
        {
            // NaN never equals NaN, so the NaN state is compared separately; NaN to NaN raises no
            // event, but a change between a number and NaN does.
            if (double.IsNaN(newTotalCredits) != double.IsNaN(totalCreditsBefore) || (!double.IsNaN(newTotalCredits) && newTotalCredits != totalCreditsBefore))
            {
                _totalCredits = newTotalCredits;

                TotalCreditsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <inheritdoc/>
    public void RefreshTotalCreditsAsyncSoon(string reason)
    {
        RefreshTotalCreditsAsync(forceUpdate: false, reason).Forget("RemoteCreditsService.RefreshTotalCreditsAsyncSoon." + reason);

        var latestAllowedForRefresh = DateTimeOffset.UtcNow - RefreshInterval + RefreshIntervalSoon;
        // Sets the stamp back to RefreshInterval minus RefreshIntervalSoon before now; with 10 and
        // 1 minute, one minute later the unforced check sees 10 minutes passed and queries again.
        // A null stamp compares false and is left alone.
        if (_lastTotalCreditsQuery > latestAllowedForRefresh)
        {
            _lastTotalCreditsQuery = latestAllowedForRefresh;
        }
    }
}
