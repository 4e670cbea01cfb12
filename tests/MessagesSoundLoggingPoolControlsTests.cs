/*
 * Checks the game's smaller parts, each in a freshly started scene: the popup and task text, zone
 * music and the tow hiss, the tree winch and the log truck, the rope, the tow zone, the object
 * pool, the on-screen stick, and components whose display follows a value or a trigger. The
 * constructor keeps the game manager and the colliders of the tractor and the plow, and most tests
 * touch or leave zones with one of these two. Components built by hand go through Add, which fills
 * their references before the object becomes active. Time moves on through Host.Run, and the
 * timing checks mostly assert once just before and once just after a threshold.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MessagesSoundLoggingPoolControlsTests : Play
{
    readonly GameScene scene;
    readonly GameManager game;
    readonly Collider tractor, plow;
    /// <summary>
    /// Becomes true only when the Close button that Hook builds has its onClick invoked, so the
    /// winch tests can see whether the breaker let go.
    /// </summary>
    bool released;

    public MessagesSoundLoggingPoolControlsTests()
    {
        scene = GameScene.Start();
        game = scene.gameManager;
        // The first car is the tractor, which the start tests expect to be the player's car in the
        // free game.
        tractor = scene.Body(scene.cars[0]);
        plow = scene.Body(scene.plow.gameObject);
    }

    static GameObject Make(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    // References set, then active, as a scene holds it.
    static T Add<T>(Action<T> set = null, bool trigger = false) where T : Component
    {
        GameObject go = Make(typeof(T).Name);
        // An inactive object holds back the component's Awake and OnEnable until set has filled
        // its fields, since Unity runs them only on active objects.
        go.SetActive(false);
        if (trigger)
            go.AddComponent<BoxCollider>().isTrigger = true;
        T component = go.AddComponent<T>();
        if (set != null)
            set(component);
        go.SetActive(true);
        return component;
    }

    static Collider Zone<T>(Action<T> set = null) where T : Component
    {
        // Returns the collider rather than the component, because Host.Touch and Host.Leave are
        // called with colliders.
        return Add(set, true).GetComponent<Collider>();
    }

    Collider Hook()
    {
        Button close = Make("Close").AddComponent<Button>();
        close.onClick.AddListener(() => released = true);
        // The breaker's close button is the only thing that sets released.
        return Zone<ObjectBreaker>(b => b.winchButtonClose = close);
    }

    static string Music()
    {
        // The background clip's name tells which zone's music is playing.
        return AudioManager.instance.backgroundSource.clip.name;
    }

    Collider Station(CarEvents carStat)
    {
        return scene.Trigger(scene.Station(carStat));
    }

    [Fact]
    public void PopupShowsOneTextAndFadesOutTaskTextShowsANonEmptyOne()
    {
        scene.popupInfo.Show("Hello");
        // Sent while Hello is still up; the checks that follow find Hello on screen.
        scene.popupInfo.Show("Ignored");
        Host.Run(3.5f);
        // At 3.5 s Hello is still shown but its alpha has started to drop, and by 4.1 s it is
        // gone.
        Assert.True(Host.Screen().Contains("Hello") && scene.popupInfo.label.color.a < 1f);
        Host.Run(0.6f);
        Assert.DoesNotContain("Hello", Host.Screen());

        int shown = Host.Screen().Count;
        // An empty text must add nothing to the screen, so the count of shown texts stays the
        // same.
        game.textManager.ShowText("");
        Assert.Equal(shown, Host.Screen().Count);
        game.textManager.ShowText("Plow the field.");
        Assert.Contains("Plow the field.", Host.Screen());
    }

    [Fact]
    public void WhilePausedTheTimeIndependentPopupTakesOverAndRunsOut()
    {
        game.Pause();
        scene.popupInfo.Show("Waits");
        // Although the game is paused, this popup takes the label at once: it still reads Paused
        // at 1.9 s, and by 2.1 s the popup object is inactive.
        scene.popupInfo.ShowTimeIndependent("Paused");
        Host.Run(1.9f);
        Assert.Equal("Paused", scene.popupInfo.label.text);
        Host.Run(0.2f);
        Assert.False(scene.popupInfo.gameObject.activeSelf);
    }

    [Fact]
    public void ZonesSwitchTheMusicAndTheTowHisses()
    {
        // Forest station gives forest, the second field gives farm, the repair station gives
        // industrial_zones, and leaving the repair station brings farm back.
        Host.Touch(tractor, Station(CarEvents.Forest));
        Assert.Equal("forest", Music());
        Host.Touch(tractor, scene.fields[1].GetComponent<Collider>());
        Assert.Equal("farm", Music());
        Host.Touch(tractor, Station(CarEvents.Repairing));
        Assert.Equal("industrial_zones", Music());
        Host.Leave(tractor, Station(CarEvents.Repairing));
        Assert.Equal("farm", Music());

        PlayerAnimSounds tow = Add<PlayerAnimSounds>();
        AudioSource sound = AudioManager.instance.soundSource;
        // PlayTowSound loops the hydraulic clip and stops within 1.1 s; the long version still
        // plays 9.9 s after it starts and has stopped by 10.1 s.
        tow.PlayTowSound();
        Assert.True(sound.isPlaying && sound.loop && sound.clip.name == "hydraulic");
        Host.Run(1.1f);
        Assert.False(sound.isPlaying);
        tow.PlayLongTowSound();
        Host.Run(9.9f);
        Assert.True(sound.isPlaying);
        Host.Run(0.2f);
        Assert.False(sound.isPlaying);
    }

    [Fact]
    public void OtherStationsAndLayersKeepTheMusic()
    {
        // After forest, neither the garage station nor the plow entering a field changes the
        // music.
        Host.Touch(tractor, Station(CarEvents.Forest));
        Host.Touch(tractor, Station(CarEvents.Garage));
        Host.Touch(plow, scene.fields[1].GetComponent<Collider>());
        Assert.Equal("forest", Music());
    }

    [Fact]
    public void TheWinchBreaksATreeAndLogsRideLooseOnlyOnACoupledTruck()
    {
        // A tree group with four children, of which only the trunk is tagged Tree.
        Transform trees = Make("Trees").transform;
        Make("Stump", trees);
        GameObject trunk = Make("Trunk", trees);
        Make("Branch", trees);
        Make("Top", trees);
        trunk.tag = "Tree";
        // Hooking the trunk moves its three siblings under it, leaving the group with one child
        // and the trunk with three, and gives the trunk a Rigidbody of mass 2000.
        Host.Touch(Hook(), trunk.AddComponent<BoxCollider>());
        Assert.Equal(new[] { 1, 3 }, new[] { trees, trunk.transform }.Select(t => t.childCount));
        Assert.Equal(2000f, trunk.GetComponent<Rigidbody>().mass);
        Assert.True(released && game.treeBreak.isPlaying);
        // By 5.1 s the trunk has lost both its Rigidbody and its collider.
        Host.Run(5.1f);
        Assert.True(trunk.GetComponent<Rigidbody>() == null && trunk.GetComponent<Collider>() == null);

        GameObject[] logs = { Make("Log0"), Make("Log1") };
        // LogKostil is added inside set, so the truck already has its logs when it wakes.
        CarEvacuation truck = Add<CarEvacuation>(t => t.gameObject.AddComponent<LogKostil>().logGameobjects = logs);
        truck.State = EvacuationState.Coupled;
        // While coupled, the logs have no body at 2.9 s and each has a mass-300 Rigidbody by 3.2
        // s; 0.1 s after decoupling both bodies are gone.
        Host.Run(2.9f);
        Assert.Null(logs[0].GetComponent<Rigidbody>());
        Host.Run(0.3f);
        Assert.All(logs, l => Assert.Equal(300f, l.GetComponent<Rigidbody>().mass));
        truck.State = EvacuationState.Decoupled;
        Host.Run(0.1f);
        Assert.All(logs, l => Assert.Null(l.GetComponent<Rigidbody>()));
    }

    [Fact]
    public void FallenTreesAndCarsStayWholeTheRopeHidesPastFiveMetresTheTowKeepsItsCar()
    {
        // This trunk already carries a Rigidbody before the hook touches it.
        GameObject tree = Make("Trunk", Make("Trees").transform);
        Make("Branch", tree.transform.parent);
        tree.tag = "Tree";
        tree.AddComponent<Rigidbody>();
        Collider hook = Hook();
        Host.Touch(hook, tree.AddComponent<BoxCollider>());
        Host.Touch(hook, tractor);
        Assert.False(released);
        // Neither the tree nor the car is split: the tree's parent keeps its 2 children, the car's
        // parent keeps 6, and released stays false.
        Assert.Equal(new[] { 2, 6 }, new[] { tree, scene.cars[0] }.Select(g => g.transform.parent.childCount));

        Transform start = Make("Winch").transform, end = Make("End").transform;
        // Start at the origin and end at (3, 0, 4) lie exactly 5 m apart, so the line is drawn;
        // moving the end to z 4.1 makes the distance about 5.08 m and the line is hidden.
        end.position = new Vector3(3f, 0f, 4f);
        Rope rope = Add<Rope>(r => { r.startPosition = start; r.endPosition = end; });
        Host.Run(0.02f);
        Assert.True(rope.lr.enabled);
        end.position = new Vector3(3f, 0f, 4.1f);
        Host.Run(0.02f);
        Assert.False(rope.lr.enabled);
        // Even while hidden, the line's second point still follows the end.
        Assert.Equal(end.position, rope.lr.GetPosition(1));

        Collider tow = Zone<Tow>(), car = scene.Body(scene.cars[3]);
        car.tag = "CarToEvacuate";
        // The tow keeps the CarToEvacuate car while the tractor comes and goes, and drops it only
        // when that car leaves.
        Host.Touch(tow, car);
        Host.Touch(tow, tractor);
        Host.Leave(tow, tractor);
        Assert.Same(scene.cars[3], tow.GetComponent<Tow>().carToEvacuate);
        Host.Leave(tow, car);
        Assert.Null(tow.GetComponent<Tow>().carToEvacuate);
    }

    [Fact]
    public void ThePoolHandsOutFreeObjectsGrowsWhenNoneIsFreeAndTakesThemBack()
    {
        MonoPull pool = Add<MonoPull>();
        // The pool's children are its kinds, named Crate and Barrel, each holding inactive
        // objects.
        Transform crates = Make("Crate", pool.transform).transform, barrels = Make("Barrel", pool.transform).transform;
        GameObject[] kept = { Make("Template", crates), Make("Spare", crates), Make("Template", barrels) };
        Array.ForEach(kept, o => o.SetActive(false));
        // Init is called only after the kinds and their inactive objects are in place.
        pool.Init();

        // Objects named Template are never handed out: the first Crate pop gives Spare, the second
        // makes a new crate, and Barrel makes a new barrel, which gives the final counts of 3
        // crates and 2 barrels.
        GameObject spare = pool.Pop("Crate"), grown = pool.Pop("Crate"), barrel = pool.Pop("Barrel");
        Assert.Same(kept[1], spare);
        Assert.True(grown.activeSelf && barrel.activeSelf);
        // Return works with or without the kind's name and deactivates the object; the next pops,
        // including one through the static Instance, hand the same objects back.
        pool.Return(spare);
        pool.Return(barrel, "Barrel");
        Assert.False(spare.activeSelf || barrel.activeSelf);
        Assert.Same(spare, MonoPull.Instance.Pop("Crate"));
        Assert.Same(barrel, pool.Pop("Barrel"));
        Assert.Equal(new[] { 3, 2 }, new[] { crates, barrels }.Select(k => k.childCount));
    }

    [Fact]
    public void TheStickShowsWhereTheDragBeginsOnlyOnFootAndHidesOnRelease()
    {
        Transform stick = scene.joystick.transform.Find("Joystick");
        Image[] images = { stick.GetComponent<Image>(), scene.joystick.transform.Find("Back").GetComponent<Image>() };
        Vector2 from = new Vector2(100f, 100f), to = new Vector2(300f, 100f);
        // While the player person is inactive, dragging shows neither image.
        Host.Drag(scene.joystick, from, to);
        Assert.DoesNotContain(images, i => i.enabled);

        game.playerPerson.SetActive(true);
        Host.Drag(scene.joystick, from, to);
        Assert.All(images, i => Assert.True(i.enabled));
        // After a 200 px drag to the right from (100, 100), the stick sits at x 200.
        Assert.Equal(new Vector3(200f, 100f, 0f), stick.position);
        Host.Release(scene.joystick, to);
        Assert.DoesNotContain(images, i => i.enabled);
        // Release hides both images and puts the stick back at the point where the drag began.
        Assert.Equal((Vector3)from, stick.position);
    }

    [Fact]
    public void FillCanvasLookAtMarkerAndDirtFollowTheirState()
    {
        GameObject fill = Make("Fill Area"), canvas = Make("PlayerCanvas");
        // Fill Area is made the slider's child inside set, so it is in place before SliderKostil
        // wakes.
        Slider slider = Add<SliderKostil>(k => fill.transform.SetParent(k.gameObject.AddComponent<Slider>().transform)).GetComponent<Slider>();
        canvas.SetActive(false);
        Image look = Make("Look").AddComponent<Image>();
        FirstPersonControllerGUI gui = Add<FirstPersonControllerGUI>(g => { g.playerCanvas = canvas; g.joystick = look; g.lookImage = look; });
        Transform target = Make("Target").transform;
        target.position = new Vector3(10f, 0f, 0f);
        Transform smooth = Add<SmoothLookAt>(l => l.target = target).transform;
        Collider marker = Zone<PlayerCloseToTarget>(p => p.gameObject.AddComponent<MeshRenderer>());
        Collider dirt = Zone<DirtTrigger>(), snow = Zone<SnowTrigger>();
        Host.Run(0.02f);

        // The fill hides at 0.019 and shows from 0.02; after the slider object is switched off and
        // on, 0.005 still hides it.
        slider.value = 0.019f;
        Assert.False(fill.activeSelf);
        slider.value = 0.02f;
        Assert.True(fill.activeSelf && canvas.activeSelf);
        slider.gameObject.SetActive(false);
        slider.gameObject.SetActive(true);
        slider.value = 0.005f;
        Assert.False(fill.activeSelf);
        // Disabling the GUI hides both the player canvas and the look image.
        gui.enabled = false;
        Assert.False(canvas.activeSelf || look.enabled);

        // Right after start the object has only begun to turn toward the target on +x; after 2 s
        // more it faces +x to within 0.001.
        Assert.True(smooth.forward.x > 0f && smooth.forward.x < 0.5f);
        Host.Run(2f);
        Assert.True(Vector3.Distance(smooth.forward, Vector3.right) < 0.001f);

        // Each zone is entered by the tractor and the plow, and then the plow leaves; the
        // tractor's stay keeps the marker hidden and inDirt set.
        foreach (Collider zone in new[] { marker, dirt })
        {
            Host.Touch(zone, tractor);
            Host.Touch(zone, plow);
            Host.Leave(zone, plow);
        }
        Assert.False(marker.GetComponent<MeshRenderer>().enabled || !game.inDirt);
        // Only the tractor's leaving shows the marker again and clears inDirt.
        Host.Leave(marker, tractor);
        Host.Leave(dirt, tractor);
        Assert.True(marker.GetComponent<MeshRenderer>().enabled && !game.inDirt);
        // Snow reacts to a stay rather than to an entry.
        Host.Stay(snow, tractor);
        Assert.True(game.inDirt);
        Host.Leave(snow, tractor);
        Assert.False(game.inDirt);
    }
}
