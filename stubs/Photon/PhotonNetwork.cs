// Stand-in for Photon PUN's PhotonNetwork (Photon.Pun), written for PeakSuite's callers.
namespace Photon.Pun
{
    // Photon's Player is written out in full: the game's own global Player would win over a using.
    /// <summary>
    /// The room as this client sees it: the local player and the master client, both set by the
    /// host. By default the local player is actor 1 and also the master client.
    /// </summary>
    public static class PhotonNetwork
    {
        public static Photon.Realtime.Player LocalPlayer { get; set; } = new Photon.Realtime.Player(string.Empty, 1);

        public static Photon.Realtime.Player MasterClient { get; set; } = LocalPlayer;

        /// <summary>Whether the local player is the master client; setting it moves the master role to or from the local player.</summary>
        public static bool IsMasterClient
        {
            get => LocalPlayer != null && ReferenceEquals(MasterClient, LocalPlayer);
            set => MasterClient = value ? LocalPlayer : null;
        }
    }
}
