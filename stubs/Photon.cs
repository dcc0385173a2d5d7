// Stand-in for Photon PUN 2 (Photon.Pun) and an in-process Photon server (Photon.Realtime), with one client.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Realtime
{
    // The open rooms by name and their player counts; the methods return the actor number given, 0 when refused.
    public static class GameServer
    {
        static readonly Dictionary<string, int> rooms = new Dictionary<string, int>();

        public static int CreateRoom(string roomName) => rooms.TryAdd(roomName == "" ? Guid.NewGuid().ToString() : roomName, 1) ? 1 : 0;

        public static int JoinRoom(string roomName) => rooms.ContainsKey(roomName) ? ++rooms[roomName] : 0;
    }
}

namespace Photon.Pun
{
    public enum RpcTarget { AllBuffered }

    public class PunRPC : Attribute { }

    public struct PhotonMessageInfo { }

    public class PhotonStream { public bool IsWriting { get; set; } }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public interface IPunPrefabPool
    {
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnJoinedRoom() { }
    }

    public class PhotonView : MonoBehaviour
    {
        static int sceneViews;
        public int ViewID;
        internal int ownerActor;
        public bool IsMine => ownerActor == 0 ? PhotonNetwork.IsMasterClient : ownerActor == PhotonNetwork.localActor;
        public void RequestOwnership() => ownerActor = PhotonNetwork.localActor;
        public static PhotonView Find(int viewID) => GameObject.scene.Select(g => g.GetComponent<PhotonView>()).FirstOrDefault(v => v?.ViewID == viewID);

        void Awake()
        {
            if (ViewID == 0) ViewID = ++sceneViews;
        }

        /// <summary>
        /// Runs the matching [PunRPC] methods at once and only locally, ignoring target. PUN
        /// instead sends the call to other clients and, for AllBuffered, keeps it for players who
        /// join later.
        /// </summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>())
            {
                MethodInfo method = behaviour.GetType().GetMethod(methodName);
                if (method != null && method.IsDefined(typeof(PunRPC))) method.Invoke(behaviour, parameters);
            }
        }
    }

    public static class PhotonNetwork
    {
        internal static int localActor;
        static int instantiated;
        public static IPunPrefabPool PrefabPool;
        public static bool IsMasterClient => localActor == 1;
        public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);
        public static bool CreateRoom(string roomName) => EnterRoom(GameServer.CreateRoom(roomName), "CreateRoom failed: the name '" + roomName + "' is taken");
        public static bool JoinRoom(string roomName) => EnterRoom(GameServer.JoinRoom(roomName), "JoinRoom failed: no room is named '" + roomName + "'");

        public static bool ConnectUsingSettings()
        {
            localActor = 0;
            // OnConnectedToMaster fires before this returns, whereas PUN connects asynchronously
            // and raises its callbacks later.
            Callback(c => c.OnConnectedToMaster());
            return true;
        }

        public static bool JoinLobby()
        {
            Callback(c => c.OnJoinedLobby());
            return true;
        }

        /// <summary>
        /// Room calls succeed or fail immediately, and a failure only prints, whereas PUN calls
        /// OnCreateRoomFailed or OnJoinRoomFailed.
        /// </summary>
        static bool EnterRoom(int actor, string failure)
        {
            if (actor == 0)
            {
                Console.WriteLine(failure);
                return false;
            }
            localActor = actor;
            Callback(c => c.OnJoinedRoom());
            return true;
        }

        static void Callback(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (MonoBehaviourPunCallbacks target in GameObject.Behaviours().OfType<MonoBehaviourPunCallbacks>().ToList()) callback(target);
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0)
        {
            GameObject instance = PrefabPool.Instantiate(prefabName, position, rotation);
            PhotonView view = instance.GetComponent<PhotonView>();
            view.ViewID = localActor * 1000 + ++instantiated;
            view.ownerActor = localActor;
            instance.SetActive(true);
            return instance;
        }
    }
}
