/*
 * Holds one throughput result: upload and download rates in bytes per second as int, byte totals
 * as long, and elapsed milliseconds.
 */
using System.Collections.Concurrent;

namespace DentalServices;

public record ThroughputMeasurement(int  UploadBytesPerSecond,
                                    int  DownloadBytesPerSecond,
                                    long TotalUploadedBytes,
                                    long TotalDownloadedBytes,
                                    long TotalMilliseconds);
