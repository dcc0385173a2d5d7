/*
 * UI button handlers create or join a Photon room named by the matching input field's text;
 * joining either way loads the Game level through Photon.
 */
using Photon.Pun;
using TMPro;

public class CreateAndJoinRooms : MonoBehaviourPunCallbacks
{
    public TMP_InputField CreateRoomInput;
    public TMP_InputField JoinRoomInput;
    public void CreateRoom()
    {
        PhotonNetwork.CreateRoom(CreateRoomInput.text);
    }
    public void JoinRoom()
    {
        PhotonNetwork.JoinRoom(JoinRoomInput.text);
    }
    public override void OnJoinedRoom()
    {
        PhotonNetwork.LoadLevel("Game");
    }
}
