// STAND-IN: the log levels of the player control's type library (namespace IVS_OCX).
namespace IVS_OCX
{
    public enum IVS_LOG_LEVEL
    {
        IVS_LOG_INFO = 6,
        IVS_LOG_DEBUG = 7
    }
}
