namespace DentalServices;

public interface IWeightFunction
{
	IList<float> AbstractParameters { get; }
}

/// <summary>
/// Members start at 1, so an uninitialised IprType is 0 and matches no named value.
/// </summary>
public enum IprType
{
	None = 1,
	AsNeeded = 2,
	Primarily = 3
}

public enum RpcError
{
	/// <summary>
	///     The user cancelled the operation.
	/// </summary>
	Cancelled,

	/// <summary>
	///     The server said the operation can't be executed with the current input and another service needs to execute
	///     first to satisfy preconditions.
	///     <para>A descpription of the fallback can be found in <see cref="RpcFailedException.InnerMessage" />.</para>
	///     <para><see cref="RpcFailedException.RpcStatus" /> will have
	///     <see cref="Grpc.Core.Status.StatusCode.FailedPrecondition" />, with the V2 grpc status code
	///     <see cref="Google.Rpc.Code.Missingcrownmodels" />.</para>
	/// </summary>
	FallbackRequired,

	/// <summary>
	///     The server seems to have crashed (<see cref="Grpc.Core.Status.StatusCode.Unavailable" /> indicates this called
	///     without any V2 grpc error code available).
	/// </summary>
	Crash,

	/// <summary>
	///     Caller can decide to not retry or ignore like how <see cref="Cancelled" /> is handled.
	/// </summary>
	IgnoreAndContinue,
}

/// <summary>
/// Bit flags that combine: SolverenOrthoMode | CloudDesign is 3. Default is 0, meaning no bit is
/// set.
/// </summary>
[Flags]
public enum PatientIdPurpose
{
	Default = 0,
	SolverenOrthoMode = 1 << 0,
	CloudDesign = 1 << 1
}
