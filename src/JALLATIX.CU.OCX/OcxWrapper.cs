namespace JALLATIX.CU.OCX
{
    /// <summary>
    /// The player control as the program hosts it: it takes the control's whole IVS_OCX_* surface.
    /// </summary>
    public class OcxWrapper : AxIVS_OCXPlayer.AxIVS_OCXPlayer
    {
    }
}
