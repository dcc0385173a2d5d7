/*
 * Spawns this client's networked player at a random spot.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

public class SpawnPlayers : MonoBehaviour
{
    public GameObject playerPrefab;
    public float maxX;
    public float minX;
    public float maxY;
    public float minY;

    void Start()
    {
        // minY and maxY bound the z axis; height is fixed at 1.
        Vector3 position = new Vector3(Random.Range(minX, maxX), 1, Random.Range(minY, maxY));
        PhotonNetwork.Instantiate(playerPrefab.name, position, Quaternion.identity, 0);
    }
}
