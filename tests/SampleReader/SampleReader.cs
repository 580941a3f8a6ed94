using BepInEx;
using Photon.Pun;

namespace SampleReader
{
    /// <summary>
    /// Another mod in BepInEx/plugins: whenever the lobby's player list changes it logs each
    /// player's Photon user id as it reads it.
    /// </summary>
    [BepInPlugin("test.samplereader", "SampleReader", "1.0.0")]
    public class SampleReaderPlugin : BaseUnityPlugin
    {
        private int seen;

        private void Update()
        {
            Photon.Realtime.Player[] players = PhotonNetwork.InRoom ? PhotonNetwork.PlayerList : new Photon.Realtime.Player[0];
            if (players.Length == seen) return;
            seen = players.Length;
            foreach (Photon.Realtime.Player player in players)
                Logger.LogInfo("SampleReader read " + player.NickName + " = " + player.UserId);
        }
    }
}
