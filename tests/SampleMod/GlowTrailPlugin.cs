using BepInEx;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace SampleMod
{
    /// <summary>
    /// A small mod as players install them: once in a room it tells the others its trail colour
    /// through a player property whose key does not carry the mod's name, and has a call of its own.
    /// </summary>
    [BepInPlugin("com.example.glowtrail", "Glow Trail", "1.2.0")]
    public class GlowTrailPlugin : BaseUnityPlugin
    {
        private bool published;

        private void Update()
        {
            if (published || !PhotonNetwork.InRoom) return;
            Hashtable props = new Hashtable();
            props["gtx_tint"] = "pink";
            PhotonNetwork.LocalPlayer.SetCustomProperties(props);
            published = true;
        }

        /// <summary>The mod's own call: another player's trail colour.</summary>
        [PunRPC]
        private void RPC_GlowTrailSync(string tint)
        {
            Logger.LogInfo("trail colour " + tint);
        }
    }
}
