using System.Diagnostics;

namespace DentalConfig.Utils.Benchmarks;

/// <summary> Measures the time from its creation to its disposal and writes it to Trace under the given name. </summary>
public sealed class BenchmarkToken(string name) : IDisposable
{
    readonly Stopwatch _stopwatch = Stopwatch.StartNew();

    public void Dispose()
    {
        _stopwatch.Stop();
        Trace.WriteLine($"{name}: {_stopwatch.Elapsed.TotalMilliseconds:F1} ms", "Benchmark");
    }
}
