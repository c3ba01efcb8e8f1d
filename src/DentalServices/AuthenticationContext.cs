namespace DentalServices;

public class AuthenticationContext
{
    /// <summary>
    /// Only authHeaders is null-checked; useCaseId is stored as given.
    /// </summary>
    internal AuthenticationContext(OperationId operationId, IReadOnlyCollection<KeyValuePair<string, string>> authHeaders, string useCaseId)
    {
        ArgumentNullException.ThrowIfNull(authHeaders);

        AuthorizedOperation = operationId;
        UseCaseId = useCaseId;
        AuthHeaders = [.. authHeaders]; // avoid cast to array since it returns the same array if it is redown-castable

    }

    public OperationId AuthorizedOperation { get; }
    internal string UseCaseId { get; }

    /// <summary>
    /// A snapshot: later changes to the collection passed in never show here.
    /// </summary>
    internal KeyValuePair<string, string>[] AuthHeaders { get; }
}
