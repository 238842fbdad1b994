// Stand-in for Photon's Player (Photon.Realtime), written for PeakSuite's callers.
namespace Photon.Realtime
{
    /// <summary>A client in the room: its actor number and nick name; master when PhotonNetwork.MasterClient is this player.</summary>
    public class Player
    {
        public Player(string nickName, int actorNumber)
        {
            NickName = nickName;
            ActorNumber = actorNumber;
        }

        public string NickName { get; set; }

        public int ActorNumber { get; }

        public bool IsMasterClient => ReferenceEquals(Photon.Pun.PhotonNetwork.MasterClient, this);

        public override string ToString() => "#" + ActorNumber + " '" + NickName + "'";
    }
}
