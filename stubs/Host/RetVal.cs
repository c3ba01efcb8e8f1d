// Stand-in for the CAD program's native result codes, as returned by DentalBaseNative64 (see stubs/native).
namespace DentalBaseDotNet;

public enum RetVal
{
    RET_SUCCESS = 0,
    Success = RET_SUCCESS,
    RET_NOTHING_DONE = 1,
    RET_INVALID_PARAM = 2,
    RET_FAILED = 3
}
