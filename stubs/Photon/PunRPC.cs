// Stand-in for Photon PUN's PunRPC attribute (Photon.Pun), written for PeakSuite's callers.
using System;

namespace Photon.Pun
{
    /// <summary>Marks a method that PhotonView.RPC may call.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }
}
