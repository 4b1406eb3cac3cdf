using System;
using AxIVS_OCXPlayer;
using JALLATIX.CU.Entity.DTO;

namespace JALLATIX.CU.OCX
{
    /// <summary>
    /// A window event of a session's player control.
    /// </summary>
    public class IVSOcxEventArgs : EventArgs
    {
        public IVSOcxEventArgs(_DIVS_OCXPlayerEvents_IVS_OCX_Windows_EventEvent args)
        {
            Args = args;
        }

        public _DIVS_OCXPlayerEvents_IVS_OCX_Windows_EventEvent Args { get; private set; }
    }

    /// <summary>
    /// An IVS_OCX_Event of a session's player control.
    /// </summary>
    public class IVSOcxEventEventArgs : EventArgs
    {
        public IVSOcxEventEventArgs(_DIVS_OCXPlayerEvents_IVS_OCX_EventEvent args)
        {
            Args = args;
        }

        public _DIVS_OCXPlayerEvents_IVS_OCX_EventEvent Args { get; private set; }
    }

    /// <summary>
    /// TV-wall sequence data for the main process.
    /// </summary>
    public class TvWallSeQuenceEventArgs : EventArgs
    {
        public TvWallSeQuenceEventArgs(TvWallSequenceEntity sequenceData)
        {
            SequenceData = sequenceData;
        }

        public TvWallSequenceEntity SequenceData { get; private set; }
    }
}
