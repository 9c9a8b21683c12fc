// Stand-in for Photon Realtime (Photon.Realtime): not Photon, only what src/ and the Photon.Pun stand-in use.
namespace Photon.Realtime;

public interface IInRoomCallbacks { }

public class Room
{
    public string Name;
    public int masterActor;
    public int level = -1; // the scene the master loaded
}
