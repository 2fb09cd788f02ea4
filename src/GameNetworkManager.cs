/*
 * Handles Photon RPCs sent by the other player and forwards each one to a singleton: readiness,
 * the opponent's vehicle type, the opponent's country flag, or a loss. Photon calls these methods
 * by name, so renaming them breaks remote callers.
 */
using UnityEngine;
public class GameNetworkManager : MonoBehaviour {

	public static bool isConnected = false;

	void Start()
	{
        
	}

    [PunRPC]
    void ClientReady()
    {
        Debug.Log("Network Ready : " + PhotonNetwork.player.ID);
        GameManager.instance.NetworkReady();
    }

    [PunRPC]
    void VehicleInfo(int type)
    {
        Debug.Log("SetEnemyType");
        GameManager.instance.SetEnemyType(type);
    }

    [PunRPC]
    void YouLose()
    {
        Debug.Log("You Lose");
        // This marks the local player as having lost, then kills the motorcycle.
        GameManager.instance.Lose(GameManager.LoseState.Lose);
        GameManager.instance.GetMotorcyleController().Dead();
    }

    [PunRPC]
    void CountryInfo(string countryId)
    {
        Debug.Log("CountryInfo RPC");
        GeoLocation.instance.SetEnemyFlag(countryId);
    }
}
