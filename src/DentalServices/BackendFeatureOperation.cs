namespace DentalServices;

/// <summary> An operation the signed-in user may run on the backend, as the web portal lists it. </summary>
public class BackendFeatureOperation(OperationId id, bool isHidden, double expectedDuration)
{
    public OperationId Id { get; } = id;
    public bool IsHidden { get; } = isHidden;
    /// <summary> How long the operation usually takes, in seconds; 0 when unknown. </summary>
    public double ExpectedDuration { get; } = expectedDuration;

    /// <summary> An operation id made readable: "model-repo.pull-parameters" gives "Model repo: pull parameters". </summary>
    public static string GetDisplayString(string operationName)
    {
        if (string.IsNullOrEmpty(operationName))
            return "";
        var parts = operationName.Replace('-', ' ').Split('.', 2);
        var text = char.ToUpperInvariant(parts[0][0]) + parts[0][1..];
        return parts.Length > 1 ? $"{text}: {parts[1]}" : text;
    }
}

/// <summary> The backend features the signed-in user has, as last read from the web portal. </summary>
public record BackendFeatures(IReadOnlyList<BackendFeatureOperation> AvailableOperations);

/// <summary> Watches the backend: which operations are available and how fast the connection is. </summary>
public interface IMonitoringService
{
    bool IsOperationAvailable(OperationId operationId);
    BackendFeatures GetCachedFeatures();
    ThroughputMeasurement LastThroughputMeasurement { get; }
    Task MeasureThroughput(bool force);
}
