// Stand-in for Photon PUN's RpcTarget (Photon.Pun), written for PeakSuite's callers.
namespace Photon.Pun
{
    /// <summary>Who an RPC goes to.</summary>
    public enum RpcTarget
    {
        All,
        Others,
        MasterClient,
        AllBuffered,
        OthersBuffered,
        AllViaServer,
        AllBufferedViaServer
    }
}
