using System.ServiceModel;

namespace JALLATIX.EIVS.Contract
{
    /// <summary>
    /// What the helper process sends back to the main client: player control events, TV-wall
    /// messages and TV-wall sequence data.
    /// </summary>
    public interface IOcxPlayerWindowCallback
    {
        [OperationContract(IsOneWay = true)]
        void OcxPlayer_IVS_OCX_Event(int lEventType, string pEventContent);

        [OperationContract(IsOneWay = true)]
        void TVWallEventHandle(string pTVWallMsg);

        [OperationContract(IsOneWay = true)]
        void TvWallSequenceHandle(string sequenceXml);
    }
}
