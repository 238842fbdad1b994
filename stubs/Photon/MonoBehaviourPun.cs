// Stand-in for Photon PUN's MonoBehaviourPun (Photon.Pun), written for PeakSuite's callers.
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>A MonoBehaviour whose photonView is the PhotonView on its GameObject.</summary>
    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView cachedView;

        public PhotonView photonView
        {
            get
            {
                if (cachedView == null)
                {
                    cachedView = GetComponent<PhotonView>();
                }

                return cachedView;
            }
        }
    }
}
