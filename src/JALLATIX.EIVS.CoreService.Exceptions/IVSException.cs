using System;

namespace JALLATIX.EIVS.CoreService.Exceptions
{
    /// <summary>
    /// A failure with one of the client's result codes (see CuResultCode).
    /// </summary>
    [Serializable]
    public class IVSException : Exception
    {
        public IVSException(string code, string message) : base(message)
        {
            ErrorCode = code;
        }

        public string ErrorCode { get; private set; }
    }
}
