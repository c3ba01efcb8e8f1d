namespace DentalServices.Remote;

/// <summary>
/// Header names sent with RPC requests. All but the last three share the WelnodorRpcHost- prefix, so
/// matching on that prefix will miss the authentication headers.
/// </summary>
internal static class CustomHeaderNames
{
	public const string RpcStateAppId = "WelnodorRpcHost-Auth-AppId";
	public const string RpcStateAppName = "WelnodorRpcHost-Auth-AppName";
	public const string UseCaseId = "WelnodorRpcHost-UseCaseId";
	public const string DentalProjectId = "WelnodorRpcHost-DentalProjectId";
	public const string DentalProjectIdHistory = "WelnodorRpcHost-DentalProjectIdHistory";
	public const string DentalProjectDirHash = "WelnodorRpcHost-DentalProjectDirHash";
	public const string DentalProjectFileHash = "WelnodorRpcHost-DentalProjectFileHash";
	public const string PatientHash = "WelnodorRpcHost-PatientHash";
	public const string JawScanHashes = "WelnodorRpcHost-JawScanHashes";
	public const string JawDesignId = "WelnodorRpcHost-JawDesignId";
	public const string DatabaseGUID = "WelnodorRpcHost-DatabaseGUID";
	public const string ImportedOrderId = "WelnodorRpcHost-ImportedOrderId";
	public const string ImportedFromDevice = "WelnodorRpcHost-ImportedFromDevice";
	public const string ImportedFromScannerGuess = "WelnodorRpcHost-ImportedFromScannerGuess";
	public const string WorkflowMode = "WelnodorRpcHost-WorkflowMode";
	/// <summary>
	/// The header value drops the Client part of the constant name; match on the value, not the
	/// name. The same holds for the next line.
	/// </summary>
	public const string ClientLicenseCheckData = "WelnodorRpcHost-LicenseCheckData";
	public const string ClientLoginUserHash = "WelnodorRpcHost-LoginUserHash";
	public const string ClientName = "WelnodorRpcHost-ClientName";
	public const string ClientVersion = "WelnodorRpcHost-ClientVersion";
	public const string ClientVendorProductName = "WelnodorRpcHost-ClientVendorProductName";
	public const string ClientVendorProductVersion = "WelnodorRpcHost-ClientVendorProductVersion";
	/// <summary>
	/// The value is "BuildSystemString" without Client, unlike most constants in this block.
	/// </summary>
	public const string ClientBuildSystemString = "WelnodorRpcHost-BuildSystemString";
	public const string ClientLanguageId = "WelnodorRpcHost-ClientLanguageId";
	public const string ClientDentalNotation = "WelnodorRpcHost-ClientDentalNotation";
	public const string ClientTime = "WelnodorRpcHost-ClientTime";
	public const string ClientTimeRR = "WelnodorRpcHost-ClientTimeRR";
	public const string ClientStartGuid = "WelnodorRpcHost-ClientStartGuid";
	public const string ClientStartTime = "WelnodorRpcHost-ClientStartTime";
	public const string ClientLastPingMeasurementAverageMs = "WelnodorRpcHost-ClientLastPingMeasurementAverageMs";
	public const string ClientLastThroughputMeasurementUploadKBytesPerSecond = "WelnodorRpcHost-ClientLastThroughputMeasurementUploadKBytesPerSecond";
	public const string ClientLastThroughputMeasurementDownloadKBytesPerSecond = "WelnodorRpcHost-ClientLastThroughputMeasurementDownloadKBytesPerSecond";
	public const string ClientConnectionRating1To5 = "WelnodorRpcHost-ClientConnectionRating1To5";
	public const string RequestReason = "WelnodorRpcHost-RequestReason";
	public const string RequestReasonGuid = "WelnodorRpcHost-RequestReasonGuid";
	/// <summary>
	/// This and the next two values carry no WelnodorRpcHost- prefix.
	/// </summary>
	public const string AuthenticationUsername = "Username";
	public const string AuthenticationDeviceId = "Device-Id";
	public const string AuthenticationAuthority = "Solveren-Authority";
}

public interface IUseCaseAware
{
	/// <summary>
	///     Opens a use case. With the use case open,
	///     every RPC-Request to a RPC-Server automatically includes that use case's ID in a special HTTP header. This is
	///     especially useful for debugging since log streams on both ends can automatically be correlated.
	/// </summary>
	/// <remarks>
	///     Use cases are unique (they have randomly chosen ID assigned) and this function will always open a new use case
	///     regardless if there was already one open. All the opened use cases are tracked by AuthenticationContext
	///     instances, which are unique for unique servers and client information.
	/// </remarks>
	/// <param name="name">
	///     Limited to 100 characters in UTF-8 encoding. A human readable name of the use case.
	///     Might be shown in log files.
	/// </param>
	/// <param name="requestReason">A <see cref="ServiceRequestReason" /> which will be sent to server</param>
	/// <param name="authContext">The current authentication context to be assciated with the new use case. A
	/// new authentication context derived from this one will be created for the new use case.</param>
	/// <param name="cancellationToken">Allows closing the use case if this is cancelled</param>
	/// <returns>An object which, if disposed, closes the use case. Alternatively the use case can be closed by
	/// calling <see cref="IDisposable.Dispose" /> on the returned object</returns>
	IDisposable OpenUseCase(string name, ServiceRequestReason requestReason, AuthenticationContext authContext,
		CancellationToken cancellationToken);
}

/// <summary>
/// Converts a span of bytes to a T. Because the input is a ReadOnlySpan, an implementation cannot
/// store it or capture it in a lambda or async method. It must read or copy what it needs before
/// returning. T is covariant, so for reference types a MemoryMover&lt;string&gt; can stand in for a
/// MemoryMover&lt;object&gt;.
/// </summary>
internal delegate T MemoryMover<out T>(ReadOnlySpan<byte> bytes);
