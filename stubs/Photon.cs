// Stand-in for Photon PUN 2 and its cloud (Photon.Pun): not Photon, no network.
// One client in one process; the server's answers come a frame later. Other players are played
// by the host: a room opened by them, a prefab owned by them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Pun;

/// <summary>
/// Imitates PUN's client calls with a queue of answers: ConnectUsingSettings, CreateRoom, JoinRoom
/// and LeaveRoom each queue an answer, Dispatch runs it a frame later through the registered
/// MonoBehaviourPunCallbacks, and RPCs run at once on the local object.
/// </summary>
[AttributeUsage(AttributeTargets.Method)] public class PunRPC : Attribute { }

public enum RpcTarget { All, Others, MasterClient, AllBuffered }

public class MonoBehaviourPunCallbacks : MonoBehaviour
{
    public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
    public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);
    public virtual void OnConnectedToMaster() { }
    public virtual void OnJoinedRoom() { }
    public virtual void OnLeftRoom() { }
}

public class PhotonView : MonoBehaviour
{
    public int ownerActor; // 0: a scene object, the master's
    public bool IsMine => ownerActor == 0 ? PhotonNetwork.IsMasterClient : ownerActor == PhotonNetwork.LocalActor;

    /// <summary>Runs the [PunRPC] methods of this object at once when the target includes this client.</summary>
    public void RPC(string methodName, RpcTarget target, params object[] parameters)
    {
        // Others is dropped, and so is MasterClient on a client that is not the master, because no
        // other client exists; real PUN sends these calls to the other players.
        if (target == RpcTarget.Others || (target == RpcTarget.MasterClient && !PhotonNetwork.IsMasterClient))
            return;
        var found = (from c in gameObject.components.OfType<MonoBehaviour>()
                     from m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                     where m.Name == methodName && m.IsDefined(typeof(PunRPC))
                     select (c, m)).ToList();
        if (found.Count == 0) Debug.LogError($"PhotonView on {gameObject.name} has no RPC method {methodName}");
        foreach (var (c, m) in found) Engine.Invoke(c, m, parameters);
    }
}

public static class PhotonNetwork
{
    public const int LocalActor = 1, OtherActor = 2;
    static readonly Dictionary<string, Room> rooms = new();
    static readonly List<MonoBehaviourPunCallbacks> targets = new();
    static readonly List<(int frame, Action answer)> answers = new();
    /// <summary>The prefabs that Unity's Resources folder would hold, by name.</summary>
    public static readonly Dictionary<string, GameObject> Prefabs = new();

    public static bool IsConnected { get; private set; }
    public static bool AutomaticallySyncScene { get; set; }
    public static Room CurrentRoom { get; private set; }
    public static bool IsMasterClient => CurrentRoom?.masterActor == LocalActor;

    internal static void Reset()
    {
        rooms.Clear();
        targets.Clear();
        answers.Clear();
        Prefabs.Clear();
        IsConnected = AutomaticallySyncScene = false;
        CurrentRoom = null;
    }

    static void Answer(Action answer) => answers.Add((Time.frameCount, answer));
    static void Call(Action<MonoBehaviourPunCallbacks> callback)
    {
        foreach (var t in targets.ToArray().Where(t => t != null))
        {
            try { callback(t); }
            catch (Exception e) { Debug.LogError(e); }
        }
    }
    internal static void Dispatch()
    {
        foreach (var a in answers.ToArray().Where(a => a.frame < Time.frameCount))
        {
            answers.Remove(a);
            a.answer();
        }
    }

    public static void AddCallbackTarget(object target)
    {
        if (target is MonoBehaviourPunCallbacks t && !targets.Contains(t)) targets.Add(t);
    }
    public static void RemoveCallbackTarget(object target) => targets.Remove(target as MonoBehaviourPunCallbacks);

    public static bool ConnectUsingSettings()
    {
        Answer(() =>
        {
            IsConnected = true;
            Call(t => t.OnConnectedToMaster());
        });
        return true;
    }

    public static bool CreateRoom(string roomName)
    {
        Answer(() =>
        {
            // The server names a room that has no name.
            string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString("N")[..8] : roomName;
            if (rooms.ContainsKey(name))
            {
                // Real PUN calls OnCreateRoomFailed here; this stub only logs.
                Debug.LogError($"CreateRoom failed. A game with the name {name} already exists.");
                return;
            }
            CurrentRoom = rooms[name] = new Room { Name = name, masterActor = LocalActor };
            Call(t => t.OnJoinedRoom());
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        Answer(() =>
        {
            if (string.IsNullOrEmpty(roomName) || !rooms.TryGetValue(roomName, out var room))
            {
                // Real PUN calls OnJoinRoomFailed here; this stub only logs.
                Debug.LogError($"JoinRoom failed. Game does not exist: '{roomName}'");
                return;
            }
            CurrentRoom = room;
            Call(t => t.OnJoinedRoom());
            if (AutomaticallySyncScene && room.level >= 0) SceneManager.LoadScene(room.level);
        });
        return true;
    }

    /// <summary>A room this client made ends when it leaves; then the client is back on the master server.</summary>
    public static bool LeaveRoom()
    {
        Answer(() =>
        {
            if (IsMasterClient) rooms.Remove(CurrentRoom.Name);
            CurrentRoom = null;
            Call(t => t.OnLeftRoom());
            Answer(() => Call(t => t.OnConnectedToMaster()));
        });
        return true;
    }

    public static void LoadLevel(int levelNumber)
    {
        if (CurrentRoom != null) CurrentRoom.level = levelNumber;
        SceneManager.LoadScene(levelNumber);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation) => Spawn(prefabName, position, rotation, LocalActor);
    /// <summary>
    /// Destroys only the local object and checks no ownership, unlike PUN, which removes a
    /// networked object on every client and refuses objects this client may not destroy.
    /// </summary>
    public static void Destroy(GameObject targetGo) => UnityEngine.Object.Destroy(targetGo);

    /// <summary>Host only: another player's room, with the scene their master loaded.</summary>
    public static void OpenRoomAsOther(string roomName, int level) => rooms[roomName] = new Room { Name = roomName, masterActor = OtherActor, level = level };
    /// <summary>Host only: a prefab owned by another player.</summary>
    public static GameObject InstantiateAsOther(string prefabName, Vector3 position, Quaternion rotation) => Spawn(prefabName, position, rotation, OtherActor);

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int owner) =>
        Engine.Clone(Prefabs[prefabName], position, rotation, g => g.GetComponent<PhotonView>().ownerActor = owner);
}
