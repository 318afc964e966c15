// The scenes the example builds: what each scene file would hold (objects, components and the inspector
// values the scripts read), and nothing the scripts do themselves.
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.ImageEffects;

public static class Scenes
{
    /// <summary>
    /// Array order sets each weapon's orderInLoadout in Player. In the menu loadout, the first two
    /// primaries and the first sidearm start unlocked.
    /// </summary>
    public static readonly string[] Primaries = { "M1 Garand", "Thompson", "Kar98k", "MP40", "BAR", "STG44", "MG42", "Springfield", "Trench Gun", "Flame", "AT" };
    public static readonly string[] Sidearms = { "M1911", "P8" };

    public static void Register()
    {
        Host.Register("Main Menu", MainMenuScene);
        for (int i = 1; i <= 5; i++)
        {
            // n is a fresh copy on each pass, so each lambda builds its own mission. Capturing the
            // shared loop variable i would make every lambda see 6 after the loop.
            int n = i;
            Host.Register("Mission " + n, () => Mission(n));
        }
        Host.Register("Survival", Survival);
        Host.Register("Lobby", Lobby);
    }

    /// <summary>
    /// Read while a scene is being built, so each level gets networked or offline components
    /// according to the network state at load time.
    /// </summary>
    static bool Online { get { return NetworkServer.active || NetworkClient.active; } }

    /// <summary>
    /// The position is local to parent, or a world position when parent is null. Rotation is reset
    /// to identity.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, z);
        g.transform.localRotation = Quaternion.identity;
        return g;
    }

    static GUISkin Skin()
    {
        GUISkin skin = new GUISkin();
        // Fills custom styles at indexes 0 to 21, named custom0 to custom21.
        skin.customStyles = new GUIStyle[22];
        for (int i = 0; i < skin.customStyles.Length; i++) skin.customStyles[i] = new GUIStyle("custom" + i);
        return skin;
    }

    static WeaponList Weapons(string[] names, int unlocked)
    {
        WeaponList list = new WeaponList();
        list.possibleWeapons = names;
        list.weaponsUnlocked = new bool[names.Length];
        list.weaponInfo = new string[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // With unlocked 2 over the 11 primaries, indexes 0 and 1 are true and 2 to 10 are
            // false.
            list.weaponsUnlocked[i] = i < unlocked;
            list.weaponInfo[i] = "The " + names[i] + ", issued to the front.";
        }
        return list;
    }

    static void MainMenuScene()
    {
        GameObject menu = Obj("Menu");
        menu.AddComponent<Camera>();
        MainMenu mainMenu = menu.AddComponent<MainMenu>();
        mainMenu.skin = Skin();
        mainMenu.rankSkin = Skin();
        mainMenu.mainButtons = new[] { "Play", "Options", "Quit" };
        mainMenu.playButtons = new[] { "Offline", "Host", "Join" };
        Loadout loadout = menu.AddComponent<Loadout>();
        // Starts disabled, so its per-frame callbacks do not run until something enables it.
        loadout.enabled = false;
        loadout.skin = Skin();
        loadout.weaponLists = new[] { Weapons(Primaries, 2), Weapons(Sidearms, 1) };
        menu.AddComponent<FadeGUI>().skin = Skin();
        menu.AddComponent<PlayRewardedAd>();
        menu.AddComponent<InAppPurchases>();
        menu.AddComponent<ScreenSpaceAmbientOcclusion>();

        GameObject scenery = Obj("Scenery");
        DetailSetting detail = scenery.AddComponent<DetailSetting>();
        // With DetailSetting, Bushes show on Med and High detail and Grass only on High.
        detail.medDetail = new[] { Obj("Bushes", scenery.transform) };
        detail.highDetail = new[] { Obj("Grass", scenery.transform) };

        GameObject server = Obj("Server");
        server.tag = "NetworkManagerThing";
        NewServerScript servers = server.AddComponent<NewServerScript>();
        servers.skin = Skin();
        servers.mmmm = mainMenu;
        servers.pingCheck = server.AddComponent<PingChecker>();
        // Index 0 is empty so that Mission n sits at index n.
        servers.missions = new[] { string.Empty, "Mission 1", "Mission 2", "Mission 3", "Mission 4", "Mission 5" };
        servers.playerPrefab = Player(true);
        // Built and then deactivated. The menu reaches it through mainMenu.server.
        server.SetActive(false);
        mainMenu.server = server;
    }

    /// <summary>The player: in a scene when offline, as the player prefab when networked.</summary>
    public static GameObject Player(bool networked)
    {
        // A networked player is made through Host.Prefab, an offline one as a plain scene object.
        GameObject p = networked ? Host.Prefab("Player") : Obj("Player");
        p.tag = "Player";
        p.AddComponent<CharacterController>();
        p.AddComponent<AudioSource>();
        p.AddComponent<FadeGUI>().skin = Skin();
        // Typed dynamic so the shared assignments below compile against either controller type.
        // Each member is looked up by name at run time, so one missing on the chosen type throws
        // there.
        dynamic c = networked ? (object)p.AddComponent<PlayerCharacterController>() : p.AddComponent<PlayerCharacterControllerOffline>();
        GameObject cam = Obj("Camera", p.transform, 0, 0.5f, 0);
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();
        GameObject flame = Obj("FlameEffect", cam.transform, 0, 0, 1);
        flame.AddComponent<AudioSource>();
        flame.AddComponent<DamageOther>();
        // 13 slots: the 11 primaries at 0 to 10, then the 2 sidearms at 11 and 12. For i = 11, i -
        // Primaries.Length is 0, giving M1911.
        AnimEvents[] weapons = new AnimEvents[Primaries.Length + Sidearms.Length];
        for (int i = 0; i < weapons.Length; i++)
            weapons[i] = Weapon(i < Primaries.Length ? Primaries[i] : Sidearms[i - Primaries.Length], i, cam.transform);

        c.skin = Skin();
        c.injury = new Texture { name = "Injury" };
        c.cam = cam.transform;
        // -1 sets every bit, so the mask covers all layers.
        c.mask = -1;
        c.flameEffect = flame.AddComponent<ParticleSystem>();
        c.flameEffect.playOnAwake = false;
        c.flameEffect.startSpeed = 8;
        c.flameEffect.startLifetime = 1;
        c.rocketFirePoint = Obj("RocketFirePoint", cam.transform, 0.2f, 0, 1).transform;
        c.rocketEffect = Rocket();
        c.guidePrefab = Host.Prefab("Guide");
        c.guidePrefab.AddComponent<UnityEngine.AI.NavMeshAgent>();
        c.guidePrefab.AddComponent<Guide>();
        c.possibleWeapons = weapons;
        c.primarySecondarySidearm = new Animator[3];
        c.animSounds = new[] { new AudioClip() };
        // The offline player ends here. The model, third-person guns, spine points, name tag and
        // chats are only for networked players.
        if (!networked) return p;

        GameObject model = Obj("Model", p.transform);
        c.multiPlayerAnim = model.AddComponent<Animator>();
        model.AddComponent<AudioSource>();
        model.AddComponent<Renderer>();
        GameObject[] thirdPerson = new GameObject[weapons.Length];
        for (int i = 0; i < weapons.Length; i++)
        {
            // Each third-person gun takes its first-person weapon's name, so index i matches in
            // both arrays.
            thirdPerson[i] = Obj(weapons[i].name, model.transform);
            thirdPerson[i].AddComponent<Renderer>();
            thirdPerson[i].AddComponent<ThirdPersonGuns>();
        }
        c.thirdPersonWeapons = thirdPerson;
        c.spineRotatePoint = Obj("SpineRotatePoint", p.transform, 0, 1, 0).transform;
        c.spineToRotate = Obj("Spine", model.transform, 0, 1, 0).transform;
        c.spineReference = Obj("SpineReference", cam.transform).transform;
        GameObject nameTag = Obj("NameTag", p.transform, 0, 2.2f, 0);
        nameTag.AddComponent<TextMesh>();
        nameTag.AddComponent<RotateToCamera>();
        c.possibleChats = new[] { "Hello", "Follow Me", "Need Backup", "Good Job" };
        return p;
    }

    static AnimEvents Weapon(string name, int order, Transform parent)
    {
        GameObject w = Obj(name, parent);
        w.SetActive(false);
        Animator animator = w.AddComponent<Animator>();
        AnimEvents events = w.AddComponent<AnimEvents>();
        events.orderInLoadout = order;
        Gun gun = w.AddComponent<Gun>();
        gun.bulletDamage = 25;
        gun.shotsPerMinute = 400;
        // By loadout order: 30 rounds for indexes 0 to 10 (primaries), 8 for the sidearms.
        gun.ammoPerMag = order < Primaries.Length ? 30 : 8;
        gun.firePoints = new[] { Obj("FirePoint", w.transform, 0, 0, 0.8f).transform };
        gun.aimPoint = Obj("AimPoint", w.transform, 0, 0, 0.5f).transform;
        w.AddComponent<AudioSource>().clip = new AudioClip();
        // AT gets ShootRocket, Flame gets no shot event, and every other gun gets Shoot. Every
        // weapon gets Reload. These names match the AnimEvents methods, which pass them up to the
        // player.
        if (name == "AT") Host.SendWhile(animator, "Firing", "ShootRocket", 2);
        else if (name != "Flame") Host.SendWhile(animator, "Firing", "Shoot", 0.2f);
        Host.SendWhile(animator, "Reloading", "Reload", 1.5f);
        return events;
    }

    static GameObject Rocket()
    {
        GameObject explosion = Host.Prefab("Explosion");
        explosion.AddComponent<ParticleSystem>().loop = false;
        explosion.AddComponent<RocketExplosion>();
        GameObject rocket = Host.Prefab("Rocket");
        // The rocket's single flight particle moves at 40 for a lifetime of 2, so it covers about
        // 80 units unless it hits something first.
        ParticleSystem flight = rocket.AddComponent<ParticleSystem>();
        flight.loop = false;
        flight.startSpeed = 40;
        flight.startLifetime = 2;
        rocket.AddComponent<Rocket>().explosion = explosion;
        return rocket;
    }

    static GameObject MakeEnemy(GameObject e, bool online, float health)
    {
        e.tag = "Enemy";
        e.AddComponent<SphereCollider>();
        // Online scenes get Enemy and offline scenes EnemyOffline. Both copy maxHealth into health
        // on Start.
        if (online) e.AddComponent<Enemy>().maxHealth = health;
        else e.AddComponent<EnemyOffline>().maxHealth = health;
        return e;
    }

    static void StartOfLevel()
    {
        Obj("StartPos").tag = "StartPos";
        // An online level gets a spawn point in place of a player. An offline level places the
        // offline player directly.
        if (Online) Obj("SpawnPoint").AddComponent<NetworkStartPosition>();
        else Player(false);
        Obj("Ads").AddComponent<PlayRewardedAd>();
    }

    static void Mission(int n)
    {
        StartOfLevel();
        // Three enemies at z 10, 15 and 20, half a unit up, each with 100 health.
        for (int i = 0; i < 3; i++) MakeEnemy(Obj("Enemy " + (i + 1), null, 0, 0.5f, 10 + 5 * i), Online, 100);
        GameObject end = Obj("End", null, 0, 0, 40);
        // A trigger sphere of radius 2 at z 40 holds the end-of-level component.
        SphereCollider trigger = end.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 2;
        if (Online)
        {
            EndLevel endLevel = end.AddComponent<EndLevel>();
            endLevel.nextLevel = "Mission " + (n + 1);
            endLevel.skin = Skin();
        }
        else
        {
            EndLevelOffline endLevel = end.AddComponent<EndLevelOffline>();
            // Offline, the next level is a number: 2 to 5 after missions 1 to 4, and 10 after
            // mission 5.
            endLevel.nextLevel = n < 5 ? n + 1 : 10;
            endLevel.skin = Skin();
        }
    }

    static void Survival()
    {
        StartOfLevel();
        GameObject cam = Obj("SurvivalCam", null, 0, 10, -10);
        cam.tag = "SurvivalCam";
        cam.AddComponent<Camera>().enabled = false;
        cam.AddComponent<AudioListener>().enabled = false;
        // dynamic for the same reason as in Player: the same fields are set on either spawner
        // type, checked at run time.
        dynamic spawner = Online ? (object)Obj("Spawner").AddComponent<MultiSpawner>() : Obj("Spawner").AddComponent<MultiSpawnerOffline>();
        spawner.normalEnemies = new[] { MakeEnemy(Host.Prefab("Soldier"), Online, 100) };
        // Officers have twice the soldiers' health, 200 against 100.
        spawner.specialEnemies = new[] { MakeEnemy(Host.Prefab("Officer"), Online, 200) };
        spawner.spawnEffect = Host.Prefab("SpawnEffect");
        spawner.enemySpawnPoints = new[] { Obj("Spawn A", null, 0, 0.5f, 12).transform, Obj("Spawn B", null, 0, 0.5f, 16).transform, Obj("Spawn C", null, 0, 0.5f, 20).transform };
        spawner.skin = Skin();
    }

    static void Lobby()
    {
        GameObject server = Obj("LobbyManager");
        MyServerScript lobby = server.AddComponent<MyServerScript>();
        lobby.skin = Skin();
        lobby.pingCheck = server.AddComponent<PingChecker>();
        lobby.playScene = "Mission 1";
        lobby.playerPrefab = Player(true);
        // The first slot is marked local. The second is filled in as a guest at level 1.
        lobby.lobbySlots = new NetworkLobbyPlayer[] { LobbyPlayer("Lobby Player 1", true), LobbyPlayer("Lobby Player 2", false) };
        // The lobby starts hosting as soon as the scene is built.
        lobby.StartHost();
    }

    static LobbyTestPlayer LobbyPlayer(string name, bool local)
    {
        LobbyTestPlayer p = Obj(name).AddComponent<LobbyTestPlayer>();
        p.showGUI = true;
        p.skin = Skin();
        if (local) NetworkBehaviour.MarkLocal(p.gameObject);
        else
        {
            p.playerName = "Guest";
            p.level = 1;
        }
        return p;
    }
}
