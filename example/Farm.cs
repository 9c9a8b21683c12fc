using System.Reflection;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the editor would hold: scene 0 (the menu), scene 1 (the farm) and the prefabs Farmer and
/// InGameController, with the objects and inspector values that the scripts use. Art is blank.
/// </summary>
public static class Farm
{
    public static void Build()
    {
        Engine.scenes[0] = Menu;
        Engine.scenes[1] = Field;
        PhotonNetwork.Prefabs["Farmer"] = Engine.Prefab(Farmer);
        PhotonNetwork.Prefabs["InGameController"] = Engine.Prefab(Controller);
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float z = 0)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, 0, z);
        return go;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component, new() => Make(name, parent).AddComponent<T>();

    static GameObject Blank(string name) => Engine.Prefab(() => new GameObject(name));

    // The inspector sets private [SerializeField] fields too.
    static void Set(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);

    static void Menu()
    {
        var menuObject = Make("MainMenu");
        menuObject.AddComponent<AudioSource>();
        var menu = menuObject.AddComponent<MainMenu>();
        menu.musicSlider = Add<Slider>("Music");
        menu.musicSlider.onValueChanged.AddListener(menu.MusicSlider);
        menu.musicValue = Add<TMP_Text>("MusicValue");
        menu.effectSlider = Add<Slider>("Effects");
        menu.effectSlider.onValueChanged.AddListener(menu.EffectSlider);
        menu.effectValue = Add<TMP_Text>("EffectsValue");
        Add<Button>("Quit").onClick.AddListener(menu.QuitGame);

        var lobby = Add<PhotonLobbyManager>("Lobby");
        lobby.inputField = Add<TMP_InputField>("RoomName");
        lobby.createButton = Add<Button>("Create");
        lobby.createButton.onClick.AddListener(lobby.CreateRoom);
        lobby.joinButton = Add<Button>("Join");
        lobby.joinButton.onClick.AddListener(lobby.Connect);

        var room = Make("Room");
        room.AddComponent<PhotonView>();
        room.AddComponent<PhotonRoom>();
    }

    static void Field()
    {
        var music = Make("GameMusic");
        music.AddComponent<AudioSource>();
        music.AddComponent<GameMusic>();

        var loop = Make("GameLoop");
        loop.AddComponent<PhotonView>();
        var gm = loop.AddComponent<GameLoopManager>();
        gm.truckAnimation = Add<Animator>("Truck", loop.transform);

        var plots = Make("Plots");
        plots.AddComponent<PhotonView>();
        var pm = plots.AddComponent<PlotManager>();
        pm.aus = plots.AddComponent<AudioSource>();
        pm.seeded = new AudioClip("Seeded");
        pm.harvested = new AudioClip("Harvested");
        pm.gm = gm;
        for (int i = 0; i < 4; i++) Plot(plots.transform, i);

        var pickups = Make("Pickups");
        pm.pm = pickups.AddComponent<PickupManager>();
        Item<SeedBag>("SeedBag", pickups.transform, -4, 0, Pickupable.PickupableType.back);
        var shotgun = Item<Shotgun>("Shotgun", pickups.transform, 0, 4, Pickupable.PickupableType.hand);
        shotgun.GetComponent<AudioSource>().clip = new AudioClip("Shot");
        Set(shotgun, "barrel", Make("Barrel", shotgun.transform, 0, 0.3f));
        Set(shotgun, "muzzleflashPrefab", Blank("MuzzleFlash"));
        var tractor = Item<Tractor>("Tractor", pickups.transform, 4, 0, Pickupable.PickupableType.foot);
        var killZone = Make("KillZone", tractor.transform, 0, 1.5f);
        var trigger = killZone.AddComponent<Collider>();
        trigger.isTrigger = true;
        trigger.radius = 1;
        killZone.AddComponent<KillTrigger>();

        var spawner = Make("SoldItems", null, 0, -8).AddComponent<SoldItemSpawner>();
        spawner.carrotPrefab = Blank("SoldCarrot");
        spawner.beetPrefab = Blank("SoldBeet");
        spawner.sweetpotatoPrefab = Blank("SoldSweetPotato");
    }

    static void Plot(Transform parent, int i)
    {
        var go = Make("Plot" + i, parent, 8 + 2 * i, 8);
        var plot = go.AddComponent<Plot>();
        plot.timeToGrow = 2;
        plot.animator = go.AddComponent<Animator>();
        plot.untilled = Make("Untilled", go.transform);
        plot.tilled = Make("Tilled", go.transform);
        plot.tilled.AddComponent<MeshRenderer>();
        plot.seeds = Make("Seeds", go.transform);
        plot.carrotAnim = Add<Animator>("Carrot", go.transform);
        plot.carrot = plot.carrotAnim.gameObject;
        plot.beetAnim = Add<Animator>("Beet", go.transform);
        plot.beet = plot.beetAnim.gameObject;
        plot.spAnim = Add<Animator>("SweetPotato", go.transform);
        plot.sweetpotato = plot.spAnim.gameObject;
        plot.tilledMat = new Material("TilledSoil");
        plot.wateredMat = new Material("WateredSoil");
    }

    static T Item<T>(string name, Transform parent, float x, float z, Pickupable.PickupableType type) where T : Pickupable, new()
    {
        var go = Make(name, parent, x, z);
        var item = go.AddComponent<T>();
        item.type = type;
        item.rb = go.AddComponent<Rigidbody>();
        item.pickupSound = new AudioClip("Pickup");
        go.AddComponent<Collider>();
        return item;
    }

    static GameObject Farmer()
    {
        var go = new GameObject("Farmer");
        go.AddComponent<PhotonView>();
        go.AddComponent<Animator>();
        var player = go.AddComponent<PlayerController>();
        Set(player, "characterController", go.AddComponent<CharacterController>());
        Set(player, "footSlot", Make("FootSlot", go.transform, 0, 1));
        Set(player, "handSlot", Make("HandSlot", go.transform, 0, 0.6f));
        Set(player, "backSlot", Make("BackSlot", go.transform, 0, -0.6f));
        player.ragdollPrefab = Blank("Ragdoll");
        return go;
    }

    static GameObject Controller()
    {
        var go = new GameObject("InGameController");
        go.AddComponent<PhotonView>();
        go.AddComponent<InGameController>().UI = Make("UI", go.transform);
        return go;
    }
}
