// Unity's part in starting the game: the "menu" scene's PlayerData and the player's choice of mode and
// mission, then the "game" scene, whose objects are built here with their inspector references (there are
// no scene files), under an inactive root that is then activated, GameManager first. Art is left blank.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Keeps a handle on each object that Build makes, so code driving a run can reach it after Start.
/// The methods that follow act as the player does: they move objects and pass contacts and clicks
/// through Host.
/// </summary>
public class GameScene
{
    #region what the player sees and touches

    public GameManager gameManager;
    public FieldsController fieldsController;
    public TaskController taskController;
    public FreeRideTaskController freeRideTaskController;
    /// <summary>
    /// Field1 and Field2, in that order. Only the second is built already bought, and the worker
    /// and the buy dialog are both tied to the first.
    /// </summary>
    public Field[] fields;
    public BuyFieldDialog buyField;
    public Collider buyFieldPart;
    public WorkerDialog worker;
    /// <summary>
    /// The Tractor comes first, then the two harvesters and three more tractors. Hitch and the
    /// arrow use index 0, and gameManager.cars is built from this array in the same order.
    /// </summary>
    public GameObject[] cars;
    /// <summary>
    /// The first five come from MakeInstrument and carry a TrailerZoneChecker. The harvester hangs
    /// on the harvester car's header and has no TrailerZoneChecker, so Hitch can't take it.
    /// </summary>
    public TraktorInstrument plow, seeder, sprinkler, fertilizer, container, harvester;
    public CargoContainer cargo;
    /// <summary>
    /// Built disabled, like the harvester's own trigger, so Host.Contact ignores it until game code
    /// enables it.
    /// </summary>
    public Collider harvesterTube;
    /// <summary>
    /// One station per CarEvents value, in the enum's order; Station looks them up by value.
    /// </summary>
    public CarInteraction[] stations;
    public Collider sellPoint;
    public TaskGiver taskGiver;
    /// <summary>
    /// Both finish colliders are the SphereCollider that each task controller object already has,
    /// turned into a disabled trigger in BuildTasks.
    /// </summary>
    public Collider finishFreeRide;
    public Collider finishMission;
    public Timer timer;
    public Transform arrow;
    public Transform rescuePanel;
    public Shop shop;
    public WorkerDialogMessage workerDialog;
    public WorkerDialogMessage workerFinishDialog;
    public DialogMessage dialog;
    public PopupInfo popupInfo;
    public JoystickDraw joystick;
    /// <summary>
    /// The Canvas. Button(path) searches under it, so paths start below it, as in
    /// "GameGUI/PlugButton".
    /// </summary>
    public Transform gui;
    /// <summary>
    /// Stays inactive until Start has built everything.
    /// </summary>
    public Transform root;

    #endregion

    /// <summary>
    /// Used as the tag of every car and of the farmer, and as the name of the cars' layer.
    /// </summary>
    const string PlayerTag = "Player";

    #region start

    // A new run of the game: the menu scene, the player's choice, then the game scene, all started.
    public static GameScene Start(GameRegime regime = GameRegime.Free, int mission = 0)
    {
        Engine.Reset();
        // Cleared first, so that neither the SaveData below nor GameManager.Awake's LoadData can
        // reach a PlayerData left from an earlier run.
        PlayerData.instance = null;

        SceneManager.LoadScene("menu");
        new GameObject("PlayerData").AddComponent<PlayerData>();
        PlayerData.GameRegime = regime;
        // In Free mode the mission argument is ignored and nothing is saved. Otherwise the level
        // is saved before the game scene is built, and LoadData in GameManager.Awake reads it
        // back.
        if (regime != GameRegime.Free)
        {
            PlayerData.missionLevel = mission;
            PlayerData.instance.SaveData();
        }

        SceneManager.LoadScene("game");
        GameScene scene = new GameScene();
        // Build leaves root inactive, so no Awake under it runs while references are still unset.
        // The activation on the next line wakes them with every field already in place.
        scene.Build();
        scene.root.gameObject.SetActive(true);
        Engine.Run(0.1f);
        return scene;
    }

    public CarInteraction Station(CarEvents carStat)
    {
        // First throws when no station matches. Since BuildStations makes one station per
        // CarEvents value, every value is found.
        return stations.First(s => s.carStat == carStat);
    }

    public Collider Body(GameObject go)
    {
        // Cars and instruments carry a solid box. Instruments also carry a trigger box on the same
        // object, which this skips. First throws if the object has no solid collider.
        return go.GetComponents<Collider>().First(c => !c.isTrigger);
    }

    public Collider Trigger(Component component)
    {
        // For an instrument this picks its trigger box, not the solid one; for a
        // TrailerZoneChecker or a FieldCell the trigger is their only collider. First throws when
        // the object has no trigger.
        return component.GetComponents<Collider>().First(c => c.isTrigger);
    }

    public Button Button(string path)
    {
        // Transform.Find also reaches inactive children, so hidden buttons such as the plug button
        // are found. A wrong path gives null, and GetComponent then throws.
        return gui.Find(path).GetComponent<Button>();
    }

    // Drives the tool's trigger over every cell of the field, a frame a cell.
    public void WorkField(Collider tool, Field field)
    {
        // Cells are visited in fieldCells order; a field with no cells does nothing.
        foreach (FieldCell cell in field.fieldCells)
        {
            tool.transform.position = cell.transform.position;
            // Each cell gets an enter, one Engine.Frame and an exit, in that order. Host.Contact
            // drops all of them while the tool is disabled, as the harvester and its tube are
            // built, or while either object is inactive.
            Host.Touch(tool, Trigger(cell));
            Engine.Frame();
            Host.Leave(tool, Trigger(cell));
        }
    }

    // Backs the tractor up to the implement, facing its way, and clicks the plug button.
    public bool Hitch(TraktorInstrument instrument)
    {
        Transform tractor = cars[0].transform;
        // The instrument's TrailerZone sits two units ahead of it, so for an unrotated instrument
        // this puts the tractor on that zone: the Plow at (0,0,-10) gives a tractor at (0,0,-8).
        // Vector3.forward is the world axis, so for a rotated instrument the tractor and the zone
        // no longer meet.
        tractor.position = instrument.transform.position + Vector3.forward * 2f;
        tractor.rotation = instrument.transform.rotation;
        // Sends OnTriggerStay to both the zone and the tractor's HeadTracktor. It throws for an
        // instrument without a TrailerZoneChecker, such as the harvester.
        Host.Stay(Trigger(instrument.GetComponentInChildren<TrailerZoneChecker>()), tractor.Find("HeadTracktor").GetComponent<Collider>());
        // Returns false when the plug button is still hidden or not interactable after the
        // contact, which tells whether the game offered to hitch.
        return Host.Click(fieldsController.plugUnplugInstrument);
    }

    #endregion

    #region building

    static GameObject Make(string name, Transform parent, Vector3 position = default(Vector3))
    {
        GameObject go = new GameObject(name);
        // worldPositionStays false keeps the local values, and localPosition then makes the
        // position relative to the parent. A null parent makes a scene root object.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    static T Make<T>(string name, Transform parent, Vector3 position = default(Vector3)) where T : Component
    {
        return Make(name, parent, position).AddComponent<T>();
    }

    static T Collider<T>(GameObject go, bool trigger, bool enabled = true) where T : Collider
    {
        // The enabled flag matters because Host.Contact skips disabled colliders: anything built
        // with enabled false gets no messages until game code switches it on.
        T collider = go.AddComponent<T>();
        collider.isTrigger = trigger;
        collider.enabled = enabled;
        return collider;
    }

    // What the inspector sets in a private [SerializeField] field.
    static void Set(object target, string field, object value)
    {
        // Looks the field up on the target's runtime type, public or not. A private field declared
        // in a base class isn't found this way, and an unknown name makes GetField return null, so
        // SetValue throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Make<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Button MakeButton(string name, Transform parent, string label = "")
    {
        Button button = Make<Button>(name, parent);
        // The Image sits on the button itself. Its child Text is what SetInteractionButton later
        // rewrites through GetComponentInChildren.
        button.gameObject.AddComponent<Image>();
        Label("Text", button.transform, label);
        return button;
    }

    static Transform Hidden(Transform t)
    {
        // Returns the same transform, so the call can nest inside assignments. An object hidden
        // before root activates doesn't wake until it is shown.
        t.gameObject.SetActive(false);
        return t;
    }

    void Build()
    {
        root = new GameObject("GameScene").transform;
        root.gameObject.SetActive(false);
        // Kept outside root and inactive, so activating root leaves the field cell template
        // asleep.
        Transform prefabs = Make("Prefabs", null).transform;
        prefabs.gameObject.SetActive(false);

        // GameManager is root's first child. The Build steps below fill in its GUI and controller
        // fields.
        gameManager = Make<GameManager>("GameManager", root);
        AudioManager audio = Make<AudioManager>("AudioManager", root);
        audio.backgroundSource = Make<AudioSource>("Background", audio.transform);
        audio.soundSource = Make<AudioSource>("Sound", audio.transform);
        audio.clips = new[] { "farm", "industrial_zones", "forest", "win", "hydraulic" }.Select(n => new AudioClip(n)).ToArray();
        gameManager.treeBreak = Make<AudioSource>("TreeBreak", root);
        gameManager.treeBreak.clip = new AudioClip("tree_break");
        Make<Terrain>("Terrain", root).gameObject.AddComponent<BoxCollider>();
        Camera camera = Make<Camera>("Main Camera", root, new Vector3(0f, 20f, -20f));
        // The MainCamera tag is what Camera.main looks for.
        camera.tag = "MainCamera";

        // The order matters. BuildInstruments finds the plug button under the canvas that BuildGUI
        // makes, and uses the harvester from BuildCars. BuildFields uses the worker dialogs from
        // BuildGUI. BuildTasks needs the arrow from BuildCars and the task text manager from
        // BuildGUI.
        BuildGUI();
        BuildCars();
        BuildInstruments();
        BuildFields(prefabs);
        BuildStations();
        BuildTasks();
    }

    void BuildGUI()
    {
        gui = Make("Canvas", root).transform;
        Transform game = Make("GameGUI", gui).transform;
        gameManager.commonGUI = game.gameObject;

        gameManager.individualPlowGUI = Make("PlowGUI", game).transform;
        MakeButton("PlowButton", gameManager.individualPlowGUI, "Plow");
        gameManager.individualSeederGUI = Make("SeederGUI", game).transform;
        MakeButton("SeedButton", gameManager.individualSeederGUI, "Sow");
        Label("Text", Make("ContainerPercentage", gameManager.individualSeederGUI).transform);
        gameManager.individualSprinklerGUI = Make("SprinklerGUI", game).transform;
        MakeButton("SprinkleButton", gameManager.individualSprinklerGUI, "Water");
        gameManager.individualFertilizerGUI = Make("FertilizerGUI", game).transform;
        MakeButton("FertilizeButton", gameManager.individualFertilizerGUI, "Fertilize");
        Label("Text", Make("ContainerPercentage", gameManager.individualFertilizerGUI).transform);
        gameManager.individualHarvesterGUI = Make("HarvesterGUI", game).transform;
        MakeButton("ReelToWorkStateButton", gameManager.individualHarvesterGUI, "Reel");
        MakeButton("FillTubeButton", gameManager.individualHarvesterGUI, "Tube");
        Label("Text", Make("ContainerPercentage", gameManager.individualHarvesterGUI).transform);

        gameManager.fuelButton = MakeButton("FuelButton", game);
        gameManager.repairButton = MakeButton("RepairButton", game);
        gameManager.sellButton = MakeButton("SellButton", game, "Sell");
        Button plug = MakeButton("PlugButton", game, "Plug");
        // All four start hidden, so Host.Click on them returns false until game code shows them,
        // for example through SetFuelInteractionButton or SetSellButton.
        foreach (Button b in new[] { gameManager.fuelButton, gameManager.repairButton, gameManager.sellButton, plug })
            Hidden(b.transform);

        gameManager.garagePanel = Hidden(Make("GaragePanel", game).transform).gameObject;
        for (int i = 0; i < 6; i++)
        {
            // A for loop's variable is shared by all its passes, so a lambda capturing i would see
            // its last value, 6. Copying it gives button Car2 its own 2. The six buttons match the
            // six cars, and their labels come from casting 0 to 5 to CarType.
            int index = i;
            MakeButton("Car" + i, gameManager.garagePanel.transform, ((CarType)i).ToString()).onClick.AddListener(() => gameManager.ChangeCar(index));
        }

        rescuePanel = Hidden(Make("RescuePanel", gui).transform);
        RescueLogic rescue = rescuePanel.gameObject.AddComponent<RescueLogic>();
        rescue.callButton = MakeButton("CallButton", rescuePanel, "Call the tow truck (200)");
        // The listeners run in the order they were added: PayForRescue, then RescueButton moves
        // the current car back to its rescue point, then the panel closes.
        rescue.callButton.onClick.AddListener(rescue.PayForRescue);
        rescue.callButton.onClick.AddListener(gameManager.RescueButton);
        rescue.callButton.onClick.AddListener(() => rescuePanel.gameObject.SetActive(false));
        MakeButton("CloseButton", rescuePanel, "Close").onClick.AddListener(() => rescuePanel.gameObject.SetActive(false));
        // The Rescue button in the game GUI only opens the panel; the charge and the move happen
        // on Call.
        MakeButton("RescueButton", game, "Rescue").onClick.AddListener(() => rescuePanel.gameObject.SetActive(true));

        BuildShop(gui);

        popupInfo = Make<PopupInfo>("PopupInfo", gui);
        popupInfo.label = Label("Label", popupInfo.transform);
        popupInfo.show_time = 2f;
        popupInfo.flash_time = 1f;
        // Stays hidden until PopupInfo shows a message; GameManager.Popup reaches it through
        // gameManager.popupInfo.
        Hidden(popupInfo.transform);
        gameManager.popupInfo = popupInfo;

        gameManager.textManager = MakeTextManager("TaskText", gui);
        // MakeTextManager gives the TaskText window no button, so it gets an OK here.
        OkButton(gui.Find("TaskText/TextObject"));
        dialog = Make<DialogMessage>("Dialog", gui);
        Transform window = Hidden(Make("Window", dialog.transform).transform);
        // DialogMessage's fields are private, so they are filled by reflection under the same
        // names. The window and its not-enough-money part start hidden.
        Set(dialog, "messageGO", window.gameObject);
        Set(dialog, "messageTextComponent", Label("Message", window));
        Set(dialog, "acceptButton", MakeButton("Accept", window, "Yes"));
        Set(dialog, "denyButton", MakeButton("Deny", window, "No"));
        Transform money = Hidden(Make("MoneyMessage", window).transform);
        Label("Text", money, "Not enough money");
        Set(dialog, "moneyMessage", money.gameObject);
        gameManager.dialogMessage = dialog;

        workerDialog = MakeWorkerDialogMessage("WorkerDialog", gui);
        workerFinishDialog = MakeWorkerDialogMessage("WorkerFinishDialog", gui);
        // Only the finish dialog gets an OK; the first worker dialog answers through its Yes and
        // No buttons.
        OkButton(workerFinishDialog.transform.Find("Window"));

        gameManager.lostLogMessage = Hidden(Label("LostLogMessage", gui, "You lost the logs!").transform).gameObject;
        // The farmer sits under root, not under the canvas. It starts hidden and is tagged like
        // the cars.
        gameManager.playerPerson = Hidden(Make("Farmer", root).transform).gameObject;
        gameManager.playerPerson.tag = PlayerTag;

        joystick = Make<JoystickDraw>("JoystickArea", gui);
        // The Joystick's handle image and a Back image both sit inside JoystickArea.
        Make<Joystick>("Joystick", joystick.transform).gameObject.AddComponent<Image>();
        Make<Image>("Back", joystick.transform);
    }

    static TextManager MakeTextManager(string name, Transform parent)
    {
        TextManager manager = Make<TextManager>(name, parent);
        // The text object starts hidden, with one Text child named "Text", and is handed to the
        // manager's private textObject.
        Transform text = Hidden(Make("TextObject", manager.transform).transform);
        Label("Text", text);
        Set(manager, "textObject", text.gameObject);
        return manager;
    }

    // A worker's report and a free task's text pause the game and show no buttons of their own: the window's OK plays again.
    Transform OkButton(Transform window)
    {
        // Returning the window lets the call wrap a freshly made label, as the harvest-finish
        // message in BuildFields does.
        Button ok = MakeButton("Ok", window, "OK");
        ok.onClick.AddListener(gameManager.Play);
        ok.onClick.AddListener(() => window.gameObject.SetActive(false));
        return window;
    }

    static WorkerDialogMessage MakeWorkerDialogMessage(string name, Transform parent)
    {
        WorkerDialogMessage message = Make<WorkerDialogMessage>(name, parent);
        // Same layout as the plain dialog, plus three texts and two images, all set by field name.
        // The coin sprite is a public field and is set directly.
        Transform window = Hidden(Make("Window", message.transform).transform);
        Set(message, "messageGO", window.gameObject);
        Set(message, "messageTextComponent1", Label("Text1", window));
        Set(message, "messageTextComponent2", Label("Text2", window));
        Set(message, "messageTextComponent3", Label("Text3", window));
        Set(message, "acceptButton", MakeButton("Accept", window, "Yes"));
        Set(message, "denyButton", MakeButton("Deny", window, "No"));
        Set(message, "image1", Make<Image>("Image1", window));
        Set(message, "image2", Make<Image>("Image2", window));
        Transform money = Hidden(Make("MoneyMessage", window).transform);
        Label("Text", money, "Not enough money");
        Set(message, "moneyMessage", money.gameObject);
        message.coinSprite = new Sprite("coin");
        return message;
    }

    void BuildShop(Transform parent)
    {
        shop = Make<Shop>("Shop", parent);
        shop.seedsButton = MakeButton("BuyButton1", shop.transform, "Buy");
        shop.fertilizerButton = MakeButton("BuyButton2", shop.transform, "Buy");
        shop.homeButton = MakeButton("HomeButton", shop.transform, "Home");
        shop.earnButton = MakeButton("EarnButton", shop.transform, "Watch an ad: +800");
        shop.moneyText = Label("Money", shop.transform);
        shop.seedsPriceText = Label("Price1", shop.transform);
        shop.fertilizerPriceText = Label("Price2", shop.transform);
        shop.name1 = Label("Name", shop.transform);
        shop.image1 = Make<Image>("Image1", shop.transform);
        shop.image2 = Make<Image>("Image2", shop.transform);
        // buttonTwo is the fertilizer Buy button's own object, not a separate one. The shop starts
        // hidden; GameManager.SetShop shows it and pauses the game.
        shop.buttonTwo = shop.fertilizerButton.gameObject;
        shop.seed1 = new Sprite("seeds");
        shop.seed2 = new Sprite("seeds2");
        shop.fertilizerSprite = new Sprite("fertilizer");
        shop.waterSprite = new Sprite("water");
        Hidden(shop.transform);
        gameManager.shop = shop;
    }

    static GameObject MakeCar(string name, Transform parent, Vector3 position)
    {
        GameObject car = Make(name, parent, position);
        car.tag = PlayerTag;
        // NameToLayer looks the layer up by the same "Player" name used for the tag.
        car.layer = LayerMask.NameToLayer(PlayerTag);
        car.AddComponent<Rigidbody>();
        // A Rigidbody plus one solid box, which is what Body(car) finds.
        Collider<BoxCollider>(car, false);
        return car;
    }

    void BuildCars()
    {
        Transform carsRoot = Make("Cars", root).transform;
        cars = new[]
        {
            MakeCar("Tractor", carsRoot, new Vector3(0f, 0f, 0f)),
            MakeCar("Harvester", carsRoot, new Vector3(-8f, 0f, 0f)),
            MakeCar("Harvester_2", carsRoot, new Vector3(-8f, 0f, -8f)),
            MakeCar("Tractor_2", carsRoot, new Vector3(8f, 0f, -16f)),
            MakeCar("Tractor_3", carsRoot, new Vector3(12f, 0f, -16f)),
            MakeCar("Tractor_4", carsRoot, new Vector3(16f, 0f, -16f))
        };
        // One Car per built car, each wrapping its GameObject, in the array's order.
        // GameManager.TakeCar takes playerTransform from cars[index].view.
        gameManager.cars = cars.Select(c => new Car { view = c }).ToArray();
        // HeadTracktor is a solid box one unit ahead of the tractor, and Hitch passes it to the
        // trailer zone. TrailerConnectionPoint is one unit behind.
        Collider<BoxCollider>(Make("HeadTracktor", cars[0].transform, Vector3.forward), false);
        Make("TrailerConnectionPoint", cars[0].transform, -Vector3.forward);

        // The harvester's header is an animated child two units ahead of cars[1]. The harvester
        // instrument rides on it, so it moves with that car.
        Transform header = Make<Animator>("Header", cars[1].transform, Vector3.forward * 2f).transform;
        harvester = Make<TraktorInstrument>("Harvester", header);
        harvester.type = TraktorInstrumentType.Harvester;
        harvester.tag = "Instrument";
        // A disabled trigger, tagged Instrument like the other implements.
        Collider<BoxCollider>(harvester.gameObject, true, false);
        Transform tube = Make<Animator>("HarvesterTube", header).transform;
        // The tube end sits at (3,2,0) from the tube and has a Grain particle system; its disabled
        // trigger becomes harvesterTube.
        ContainerFillerInstrument filler = Make<ContainerFillerInstrument>("TubeEnd", tube, new Vector3(3f, 2f, 0f));
        filler.particles = Make<ParticleSystem>("Grain", filler.transform);
        harvesterTube = Collider<BoxCollider>(filler.gameObject, true, false);

        // Sits three units above the tractor and follows it. TaskController gets it in BuildTasks.
        arrow = Make("Arrow", cars[0].transform, Vector3.up * 3f).transform;
    }

    TraktorInstrument MakeInstrument(string name, TraktorInstrumentType type, Transform parent, Vector3 position)
    {
        TraktorInstrument instrument = Make<TraktorInstrument>(name, parent, position);
        instrument.type = type;
        instrument.tag = "Instrument";
        GameObject go = instrument.gameObject;
        // Each implement gets a kinematic rigidbody, a joint and an animator. A solid box and a
        // trigger box share the object, which Body and Trigger tell apart, and a second solid box
        // sits on AnitSpaceCollider.
        go.AddComponent<Rigidbody>().isKinematic = true;
        go.AddComponent<ConfigurableJoint>();
        go.AddComponent<Animator>();
        Collider<BoxCollider>(go, false);
        Collider<BoxCollider>(go, true);
        Collider<BoxCollider>(Make("AnitSpaceCollider", instrument.transform), false);

        // TrailerZone is two units ahead in local space and has a trigger box; Hitch parks the
        // tractor on it and uses that trigger.
        TrailerZoneChecker checker = Make<TrailerZoneChecker>("TrailerZone", instrument.transform, Vector3.forward * 2f);
        Collider<BoxCollider>(checker.gameObject, true);
        Make("HighlightTrailer", checker.transform);
        checker.trailerSprite = Make<SpriteRenderer>("TrailerSprite", checker.transform).gameObject;
        return instrument;
    }

    void BuildInstruments()
    {
        Transform farm = Make("Farm", root).transform;
        // Implements stand ten units apart along x at z -10: the plow at 0, the seeder at 10, the
        // sprinkler at 20, the fertilizer at 30 and the container at 40.
        plow = MakeInstrument("Plow", TraktorInstrumentType.Plow, farm, new Vector3(0f, 0f, -10f));
        seeder = MakeInstrument("Seeder", TraktorInstrumentType.Seeder, farm, new Vector3(10f, 0f, -10f));
        sprinkler = MakeInstrument("UF1801_watering", TraktorInstrumentType.Sprinkler, farm, new Vector3(20f, 0f, -10f));
        Make<ParticleSystem>("Water", sprinkler.transform);
        fertilizer = MakeInstrument("Fertilizer", TraktorInstrumentType.Fertilizer, farm, new Vector3(30f, 0f, -10f));
        container = MakeInstrument("Bandit750", TraktorInstrumentType.Bandit750_Container, farm, new Vector3(40f, 0f, -10f));
        ShopCargo shopCargo = container.gameObject.AddComponent<ShopCargo>();
        // ShopCargo's seed and fertilizer objects start hidden on the container.
        Set(shopCargo, "seedObject", Hidden(Make("Seeds", container.transform).transform).gameObject);
        Set(shopCargo, "fertilizeObject", Hidden(Make("Fertilizers", container.transform).transform).gameObject);
        // The cargo's trigger is tagged Container. Its level marks run from Lower at the cargo's
        // origin to Upper two units up, and currentLevel is a separate mark.
        cargo = Make<CargoContainer>("Cargo", container.transform);
        cargo.tag = "Container";
        cargo.type = TraktorInstrumentType.Bandit750_Container;
        Collider<BoxCollider>(cargo.gameObject, true);
        Set(cargo, "upperLevel", Make("Upper", cargo.transform, Vector3.up * 2f).transform);
        Set(cargo, "lowerLevel", Make("Lower", cargo.transform).transform);
        Set(cargo, "currentLevel", Make("Level", cargo.transform).transform);

        fieldsController = Make<FieldsController>("FieldsController", root);
        // Found by path under the canvas, so BuildGUI must already have run.
        fieldsController.plugUnplugInstrument = Button("GameGUI/PlugButton");
        // The six transforms, in this order: plow, seeder, sprinkler, fertilizer, container,
        // harvester.
        fieldsController.instrumentTransforms = new[] { plow, seeder, sprinkler, fertilizer, container, harvester }.Select(i => i.transform).ToArray();
        fieldsController.capacityText = Label("Capacity", gui.Find("GameGUI"));
        GameObject controllers = fieldsController.gameObject;
        // The five implement controllers share the FieldsController's object.
        controllers.AddComponent<PlowController>();
        controllers.AddComponent<SeederController>();
        controllers.AddComponent<SprinklerController>();
        controllers.AddComponent<FertilizerController>();
        controllers.AddComponent<HarvesterController>();
        gameManager.fieldsController = fieldsController;
    }

    void BuildFields(Transform prefabs)
    {
        FieldCell cell = Make<FieldCell>("Cell", prefabs);
        // The template's trigger is 2.2 by 2.2 across and 1 high.
        Collider<BoxCollider>(cell.gameObject, true).size = new Vector3(2.2f, 1f, 2.2f);
        cell.ground = Hidden(Make("Ground", cell.transform).transform).gameObject;
        cell.seeded = Hidden(Make("Seeded", cell.transform).transform).gameObject;
        cell.groundWet = Hidden(Make("GroundWet", cell.transform).transform).gameObject;
        cell.fertilized = Hidden(Make("Fertilized", cell.transform).transform).gameObject;
        cell.wheatGrass = Hidden(Make("Wheat", cell.transform).transform).gameObject;
        // Wheat starts with zero height as well as hidden.
        cell.wheatGrass.transform.localScale = new Vector3(1f, 0f, 1f);
        cell.buckWheatGrass = Hidden(Make("BuckWheat", cell.transform).transform).gameObject;

        Transform fieldsRoot = Make("Fields", root).transform;
        // Both fields share the one template; Field2 sits 30 units to the right of Field1.
        fields = new[] { MakeField("Field1", fieldsRoot, new Vector3(0f, 0f, 30f), cell.gameObject), MakeField("Field2", fieldsRoot, new Vector3(30f, 0f, 30f), cell.gameObject) };
        // Only Field2 is made bought; Field1's information is left as Field makes it.
        fields[1].fieldInfo = new FieldInformation { bought = true };

        worker = Make<WorkerDialog>("Worker", fieldsRoot, new Vector3(-6f, 0f, 30f));
        PlayerTrigger workerTrigger = worker.gameObject.AddComponent<PlayerTrigger>();
        workerTrigger.GetComponent<Collider>().isTrigger = true;
        // The worker's private fields are set by reflection: 100 per work step, tied to Field1 and
        // to both worker dialogs.
        Set(worker, "oneStepOfWorkPrice", 100);
        Set(worker, "field", fields[0]);
        Set(worker, "dialogMessage", workerDialog);
        Set(worker, "dialogFinishMessage", workerFinishDialog);
        // The harvest-finish message is a hidden label given an OK button and is stored as its
        // GameObject.
        Set(worker, "dialogHarviestFinishMessage", OkButton(Hidden(Label("HarvestFinishMessage", gui, "Worker has harvested the field and earned 250").transform)).gameObject);
        Transform marker = Make<MeshRenderer>("activeMarker", worker.transform).transform;
        Make<SpriteRenderer>("Mark", marker);
        Set(worker, "textMesh", Make<MeshRenderer>("Progress", worker.transform).gameObject.AddComponent<TextMesh>());
        Set(worker, "textMapMesh", Make<MeshRenderer>("MapProgress", worker.transform).gameObject.AddComponent<TextMesh>());
        // Each material is named after the field it fills.
        foreach (string m in new[] { "questionMarkMaterial", "plowMarkMaterial", "seedMarkMaterial", "wetMarkMaterial", "harviestMarkMaterial", "fertilizeMarkMaterial" })
            Set(worker, m, new Material(m));

        buyField = Make<BuyFieldDialog>("BuyField1", fieldsRoot, new Vector3(0f, 0f, 30f));
        // The buy dialog's own collider is disabled below, so Host.Contact ignores it. Contacts go
        // through buyFieldPart, which is listed in the dialog's PlayerTrigger triggers.
        buyFieldPart = Collider<BoxCollider>(Make<PlayerTriggerPart>("Part", buyField.transform).gameObject, true);
        buyField.GetComponent<PlayerTrigger>().triggers = new[] { buyFieldPart };
        buyField.GetComponent<Collider>().enabled = false;
        // The price of 300 also appears written into the message text, and changing one leaves the
        // other as it is.
        Set(buyField, "fieldPrice", 300);
        Set(buyField, "message", "Buy this field for 300?");
        Set(buyField, "field", fields[0]);
        Set(buyField, "workers", new[] { worker });
    }

    static Field MakeField(string name, Transform parent, Vector3 position, GameObject cellPrefab)
    {
        Field field = Make<Field>(name, parent, position);
        // A trigger box 6.7 by 4.5 across and 1 high.
        Collider<BoxCollider>(field.gameObject, true).size = new Vector3(6.7f, 1f, 4.5f);
        field.cellPrefab = cellPrefab;
        Make<SpriteRenderer>("activeMarker", field.transform);
        Make<SpriteRenderer>("MapMark", field.transform);
        field.plowSprite = new Sprite("plow");
        field.seedSprite = new Sprite("seed");
        field.wetSprite = new Sprite("wet");
        field.fertilizeSprite = new Sprite("fertilize");
        field.rawSprite = new Sprite("raw");
        field.harviestSprite = new Sprite("harvest");
        return field;
    }

    void BuildStations()
    {
        Transform town = Make("Town", root).transform;
        // Select with an index places each station ten units further along z at x -30, so the
        // third CarEvents value stands at (-30,0,20).
        stations = Enum.GetValues(typeof(CarEvents)).Cast<CarEvents>().Select((carStat, i) =>
        {
            CarInteraction station = Make<CarInteraction>(carStat.ToString(), town, new Vector3(-30f, 0f, i * 10f));
            station.carStat = carStat;
            Collider<BoxCollider>(station.gameObject, true);
            Make("Highlight", station.transform);
            return station;
        }).ToArray();
        sellPoint = Collider<BoxCollider>(Make<CargoSellPoint>("SellPoint", town, new Vector3(-40f, 0f, 0f)).gameObject, true);
    }

    void BuildTasks()
    {
        taskController = Make<TaskController>("TaskController", root);
        // The SphereCollider isn't added here, so it comes with TaskController. It is made a
        // disabled trigger and kept as finishMission.
        taskController.GetComponent<SphereCollider>().isTrigger = true;
        taskController.GetComponent<SphereCollider>().enabled = false;
        finishMission = taskController.GetComponent<SphereCollider>();
        taskController.gameObject.AddComponent<FinishMission>();
        taskController.arrow = arrow;
        taskController.gameGUI = gameManager.commonGUI;
        taskController.textManager = gameManager.textManager;
        // The career regime's text gets its own manager, separate from the shared task text.
        taskController.textManagerCareerRegime = MakeTextManager("CareerTaskText", gui);
        taskController.lose_screen = Hidden(Label("LoseScreen", gui, "YOU LOSE").transform).gameObject;
        taskController.win_screen = Make<WinScreen>("WinScreen", gui);
        taskController.win_screen.rewardText = Label("Reward", taskController.win_screen.transform);
        // The lose and win screens both start hidden.
        Hidden(taskController.win_screen.transform);
        // a mission is won on arrival at its place, so each ends back at the farm, after its action
        Transform zones = Make("MissionZones", root).transform;
        // Every mission zone except the field mission's sits at this farm point.
        Vector3 farm = new Vector3(0f, 0f, 10f);
        taskController.tasks = new[]
        {
            Mission("Plow the field.", ItemType.Plowed, 6, CarType.Traktor, Make("PlowZone", zones, farm).transform),
            Mission("Buy seeds in the shop.", ItemType.SeedsBought, 1, CarType.Traktor, Make("ShopZone", zones, farm).transform),
            Mission("Refuel your tractor.", ItemType.Refuel, 1, CarType.Traktor, Make("GasZone", zones, farm).transform),
            Mission("Buy a new field.", ItemType.FieldBought, 1, CarType.Traktor, null),
            Mission("Harvest the field and pour the grain into the trailer.", ItemType.LoadedInContainer, 6, CarType.Harvester, Make("HarvestZone", zones, farm).transform),
            Mission("Repair your tractor in a minute!", ItemType.Repaired, 1, CarType.Traktor, Make("RepairZone", zones, farm).transform)
        };

        // the field mission has no place of its own: its finish zone is the farm, shown for it
        Transform farmFinish = Hidden(Make<FinishMission>("FarmFinish", zones, farm).transform);
        Collider<BoxCollider>(farmFinish.gameObject, true);
        // Index 3 is the "Buy a new field." mission, so reordering the array moves the farm finish
        // onto another task.
        taskController.tasks[3].setObjectsActiveForTask = new ObjectSet { objects = new[] { farmFinish.gameObject } };

        timer = Make<Timer>("Timer", gui);
        timer.timerText = Label("TimerText", timer.transform);
        timer.timerObj = Make("TimerPanel", timer.transform);
        timer.levels = new[] { 5 };
        timer.time = new[] { 60f };

        freeRideTaskController = Make<FreeRideTaskController>("FreeRideTask", root);
        // Set up the same way as finishMission, on the free-ride controller.
        finishFreeRide = freeRideTaskController.GetComponent<SphereCollider>();
        finishFreeRide.isTrigger = true;
        finishFreeRide.enabled = false;
        freeRideTaskController.gameObject.AddComponent<FinishMission>();

        Transform truck = Make("LoggingTruck", root, new Vector3(50f, 0f, 0f)).transform;
        LoggingTruckSpawnLogs spawnLogs = truck.gameObject.AddComponent<LoggingTruckSpawnLogs>();
        spawnLogs.trailer = Make("Trailer", truck, -Vector3.forward * 4f).transform;
        // Three hidden logs sit on the trailer, stacked one unit apart: Log0 at height 0, Log1 at
        // 1, Log2 at 2.
        spawnLogs.loggingTruckLogs = Enumerable.Range(0, 3).Select(i => Hidden(Make("Log" + i, spawnLogs.trailer, Vector3.up * i).transform)).ToArray();

        taskGiver = Make<TaskGiver>("TaskGiver", root, new Vector3(50f, 0f, 10f));
        Collider<BoxCollider>(taskGiver.gameObject, true);
        taskGiver.activeMarker = Make("activeMarker", taskGiver.transform);
        // The logs task has ItemType.No with quantity 0 and ends at the sawmill with a radius of
        // 5. Its ObjectSet holds the logs trailer.
        taskGiver.task = Mission("Take the logs to the sawmill.", ItemType.No, 0, CarType.Traktor, Make("Sawmill", root, new Vector3(80f, 0f, 40f)).transform);
        taskGiver.task.setObjectsActiveForTask = new ObjectSet { objects = new[] { spawnLogs.trailer.gameObject } };

        TaskGiver otherGiver = Make<TaskGiver>("TaskGiver2", root, new Vector3(60f, 0f, 10f));
        Collider<BoxCollider>(otherGiver.gameObject, true);
        otherGiver.activeMarker = Make("activeMarker", otherGiver.transform);
        // The second giver offers a plowing task whose place is the forest field at (-20,0,110).
        otherGiver.task = Mission("Plow the field by the forest.", ItemType.Plowed, 6, CarType.Traktor, Make("ForestField", root, new Vector3(-20f, 0f, 110f)).transform);

        // Handed over last, after both controllers are fully set.
        gameManager.taskController = taskController;
        gameManager.freeRideTaskController = freeRideTaskController;
    }

    static Task Mission(string description, ItemType action, int quantity, CarType car, Transform position)
    {
        // A task without a position gets radius 0 and every other one gets 5, so of the missions
        // only "Buy a new field." has radius 0. Every task pays 1000.
        return new Task
        {
            description = description,
            actionRequired = action,
            quantityActionRequired = quantity,
            carType = car,
            position = position,
            radius = position == null ? 0f : 5f,
            reward = 1000
        };
    }

    #endregion
}
