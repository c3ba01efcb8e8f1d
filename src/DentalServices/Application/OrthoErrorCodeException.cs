/*
 * Exception carrying an OrthoErrorCode, whose message is "OrthoErrorCodeException_" followed by
 * that code's string form.
 */
using System;

namespace DentalServices.Application;

public class OrthoErrorCodeException : Exception
{
    public OrthoErrorCodeException(OrthoErrorCode errorCode)
        : base($"OrthoErrorCodeException_{errorCode}")
    {
        OrthoErrorCode = errorCode;
    }

    /// <summary>
    /// Publicly settable, so it can later differ from the code baked into Message.
    /// </summary>
    public OrthoErrorCode OrthoErrorCode { get; set; }
}
