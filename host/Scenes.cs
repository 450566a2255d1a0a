// The game's scenes, built in code as the engine would load them from the project: every object
// the scripts use, with the fields the scripts read set, and every button wired to its method.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static GameHost.SceneKit;

namespace GameHost {
    /// <summary>
    /// Registers three scene builders by name and defines them: a main menu, the playable demo and
    /// a wheel example. Each builder creates its objects in code, attaches the game's script
    /// components, fills the fields those scripts read, and wires buttons and pointer events
    /// through the SceneKit helpers. Button listeners run in the order given, and most buttons end
    /// with a click sound. Creation order matters for UI, since later siblings draw over earlier
    /// ones; this is why some panels are moved last after they are built. The demo builder hands
    /// its shop and case screens to ShopPanelUI and CaseUIPanel, and the shopParts table supplies
    /// the shop's rows.
    /// </summary>
    static class Scenes {
        public static void Register() {
            // These names are what the SCENE argument must match when the host loads a scene after
            // registering.
            SceneManager.RegisterScene("mainmenu", MainMenuScene);
            SceneManager.RegisterScene("demo", DemoScene);
            SceneManager.RegisterScene("wheel", WheelScene);
        }

        static GameObject MainCamera(float size) {
            // The MainCamera tag lets Camera.main, and through it Host.ScreenPoint, find this
            // camera. It sits at z -10, in front of objects at z 0, and size is half the visible
            // height in world units.
            GameObject go = Obj("Main Camera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 0, -10);
            go.AddComponent<Camera>().orthographicSize = size;
            go.AddComponent<PostProcessingBehaviour>().profile = new PostProcessingProfile();
            return go;
        }

        /// <summary>The options panel: zoom and difficulty sliders, opened and closed with an animation.</summary>
        static AnimatedPanel OptionsPanel(Transform parent, UnityEngine.Events.UnityAction onClose, UnityEngine.Events.UnityAction click) {
            // The background is built before the panel, so it comes first among siblings and the
            // panel draws over it. Both start hidden, and AnimatedPanel receives the background's
            // CanvasGroup.
            GameObject background = Img("Options Background", parent, 0, 0, Screen.width, Screen.height, new Color(0, 0, 0, 0.5f)).gameObject;
            background.AddComponent<CanvasGroup>();
            background.SetActive(false);
            GameObject panel = Img("Options", parent, 0, 0, 600, 400, new Color(0.1f, 0.1f, 0.2f)).gameObject;
            panel.SetActive(false);
            AnimatedPanel animated = panel.AddComponent<AnimatedPanel>();
            animated.background = background.GetComponent<CanvasGroup>();
            Options options = panel.AddComponent<Options>();
            // Both sliders report changes to the same Options.OnChanged.
            options.zoomSlider = Slide("Zoom Slider", panel.transform, 0, 80, options.OnChanged);
            options.difficultySlider = Slide("Difficulty Slider", panel.transform, 0, 0, options.OnChanged);
            // The close button closes the panel, then runs the caller's onClose action, then the
            // click sound.
            Btn("Close Button", panel.transform, 0, -120, 200, 60, "Close", animated.Close, onClose, click);
            return animated;
        }

        static void MainMenuScene() {
            GameObject camera = MainCamera(10);
            // MainMenu lives on the camera, and its methods are used as button listeners below.
            MainMenu menu = camera.AddComponent<MainMenu>();

            Sprite("Spinning Background").AddComponent<SpinningBackground>().degreesPerSecond = 3;
            GameObject star = Sprite("Shooting Star");
            star.AddComponent<ShootingStar>();
            // The shooting star is built in the scene, and the spawner is given a prefab made from
            // it.
            Obj("Shooting Stars").AddComponent<SpawnShootingStars>().ssPrefab = Engine.MakePrefab(star);
            GameObject particles = Obj("Particles", null, 0, 0);
            particles.AddComponent<ParticleSystem>();
            particles.AddComponent<ParticlesExplodeImplode>();
            // The spinner and the PB Window both sit six units right of centre.
            Spinner spinner = Sprite("Spinner", null, 6, 0).AddComponent<Spinner>();
            GameObject pbCamera = Obj("PB Camera", null, 0, 0);
            PBWindow window = Sprite("PB Window", null, 6, 0).AddComponent<PBWindow>();
            // The window gets a camera of its own on PB Camera and an Unlit/Texture material.
            window.cam = pbCamera.AddComponent<Camera>();
            window.mat = Mat("Unlit/Texture");

            // The transition overlay is a root UI object outside the canvas, placed and sized like
            // Canvas. Its image starts as fully transparent black.
            GameObject transition = Ui("Transition", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
            transition.AddComponent<Image>().color = new Color(0, 0, 0, 0);
            TransitionScene transitionScene = transition.AddComponent<TransitionScene>();

            Transform canvas = Canvas();
            // The options button calls PopOpen and then LoadMeta, and closing the panel calls
            // Close and then SaveMeta.
            AnimatedPanel options = OptionsPanel(canvas, menu.SaveMeta, menu.PlayButtonClickAudio);
            Button play = Btn("Play Button", canvas, -300, 120, 300, 80, "Play", transitionScene.Transition, menu.PlayButtonClickAudio);
            Button optionsButton = Btn("Options Button", canvas, -300, 20, 300, 80, "Options", options.PopOpen, menu.LoadMeta, menu.PlayButtonClickAudio);
            // Built without Btn: it has no Image, carries its Text on itself, pulses, and is the
            // only entry in buyPremiumButtons.
            GameObject premium = Ui("Buy Premium Button", canvas, -300, -80, 300, 80);
            premium.AddComponent<Text>().text = "Buy\nPremium";
            Button premiumButton = premium.AddComponent<Button>();
            premiumButton.onClick.AddListener(menu.BuyPremium);
            premiumButton.onClick.AddListener(menu.PlayButtonClickAudio);
            premium.AddComponent<PulsingButton>();
            menu.buyPremiumButtons = new Button[] { premiumButton };
            // The object tagged Cross Scene is looked up only when the button is clicked. This
            // scene builds none, so it has to exist by then.
            Btn("Restore Purchases Button", canvas, -300, -170, 300, 60, "Restore Purchases",
                () => GameObject.FindGameObjectWithTag("Cross Scene").GetComponent<InAppPurchases>().RestorePurchases(), menu.PlayButtonClickAudio);
            GameObject[] buttons = { play.gameObject, optionsButton.gameObject, premium };
            for (int i = 0; i < buttons.Length; i++) {
                // Copying i into index gives each lambda its own value; capturing i directly would
                // make all three see 3, its value after the loop. Entering button i calls
                // spinner.LookAt(i), from 0 for Play to 2 for premium. Hover is attached first, so
                // its enter entry runs before the spinner's.
                int index = i;
                Hover(buttons[i]);
                On(buttons[i], EventTriggerType.PointerEnter, () => spinner.LookAt(index));
            }
            // Moved last so the options panel draws above the menu buttons created after it.
            options.transform.SetAsLastSibling();
        }

        static void DemoScene() {
            GameObject camera = MainCamera(7);
            // The camera carries the main game scripts; other objects reach them through the
            // fields set below.
            Main main = camera.AddComponent<Main>();
            camera.AddComponent<ChaseCam>();
            camera.AddComponent<DraggingController>();
            Guide guide = camera.AddComponent<Guide>();
            InputAbstraction inputAbstraction = camera.AddComponent<InputAbstraction>();
            camera.AddComponent<RandomSpawner>();
            camera.AddComponent<Radar>().color = new Color(0.3f, 1f, 0.5f, 0.6f);
            // One Sprites/Default material serves both the multi-line renderer and the bullets.
            Material lineMaterial = Mat("Sprites/Default");
            camera.AddComponent<MultiLineRenderer>().mat = lineMaterial;
            CoinController coins = camera.AddComponent<CoinController>();
            main.bulletMaterial = lineMaterial;
            // Exactly four joint line objects, all children of Joint Lines.
            main.jointLineRenderers = new GameObject[4];
            Transform jointLines = Obj("Joint Lines").transform;
            for (int i = 0; i < 4; i++) main.jointLineRenderers[i] = Obj("Joint Line " + i, jointLines);

            main.debrisObject = Obj("Debris");
            main.debrisObject.AddComponent<ParticleSystem>();
            // Two parallax layers: Background Far with paralax 0.8 and Background Near with 0.5.
            // Each has a Layer sprite child, 30 by 30 and tiled 3 by 3.
            for (int i = 0; i < 2; i++) {
                BackgroundMover mover = Obj(i == 0 ? "Background Far" : "Background Near").AddComponent<BackgroundMover>();
                mover.paralax = i == 0 ? 0.8f : 0.5f;
                mover.layer = Sprite("Layer", mover.transform);
                mover.layerWidth = mover.layerHeight = 30;
                mover.tileX = mover.tileY = 3;
            }

            Transform canvas = Canvas();
            // A full-screen red overlay, hidden until scripts show it.
            main.hurtOverlayObject = Img("Hurt Overlay", canvas, 0, 0, Screen.width, Screen.height, new Color(1, 0, 0, 0.6f)).gameObject;
            main.hurtOverlayObject.SetActive(false);
            // The battery sits 560 pixels left of and 320 above the screen centre. It has a
            // RawImage Fill child of the same size.
            main.batteryObject = Ui("Battery", canvas, -560, 320, 80, 30);
            Ui("Fill", main.batteryObject.transform, 0, 0, 80, 30).AddComponent<RawImage>();
            // The message holds a blank label and an icon placed 170 pixels to its left.
            BatteryRequiredMessage batteryRequired = Ui("Battery Required", canvas, 0, 250, 300, 80).AddComponent<BatteryRequiredMessage>();
            batteryRequired.label = Label("Label", batteryRequired.transform, 0, 0, 300, 60, "").gameObject;
            batteryRequired.icon = Img("Icon", batteryRequired.transform, -170, 0, 40, 40, Color.white).gameObject;
            coins.walletValueUI = Label("Wallet", canvas, 540, 320, 160, 40, "$0").gameObject;
            GameObject dPad = Img("DPad", canvas, -500, -220, 200, 200, new Color(1, 1, 1, 0.2f)).gameObject;
            // The stick starts centred on the pad.
            dPad.AddComponent<DPad>().stick = Img("Stick", dPad.transform, 0, 0, 80, 80, new Color(1, 1, 1, 0.5f)).gameObject;
            main.DPadObject = dPad;
            // The fire button is a 140-pixel Hold square in the lower right.
            main.fireButtonObject = Hold("Fire Button", canvas, 520, -220, 140).gameObject;
            Transform directional = Ui("Directional Buttons", canvas, -220, -220, 180, 180).transform;
            // Eight Hold buttons, matched to their offsets by index, sit at offset times 60 around
            // the group's centre. Up is at (0, 60) and Down Left at (-60, -60), each 55 pixels
            // square.
            string[] names = { "Up", "Down", "Left", "Right", "Up Left", "Up Right", "Down Left", "Down Right" };
            Vector2[] offsets = { new Vector2(0, 1), new Vector2(0, -1), new Vector2(-1, 0), new Vector2(1, 0), new Vector2(-1, 1), new Vector2(1, 1), new Vector2(-1, -1), new Vector2(1, -1) };
            for (int i = 0; i < names.Length; i++) Hold(names[i], directional, offsets[i].x * 60, offsets[i].y * 60, 55);
            main.directionalButtonsObject = directional.gameObject;
            guide.tipsUIContainer = Ui("Tips", canvas, 0, 0, Screen.width, Screen.height);
            // A transparent full-screen image, hidden at start.
            inputAbstraction.touchBlocker = Img("Touch Blocker", canvas, 0, 0, Screen.width, Screen.height, Color.clear).gameObject;
            inputAbstraction.touchBlocker.SetActive(false);

            // The pause controller, its panel and sub panels.
            GameObject pause = Ui("Pause", canvas, 0, 0, Screen.width, Screen.height);
            // PauseController sits on a full-screen object. Its dark panel, which has a
            // CanvasGroup, starts hidden and holds every pause sub panel.
            PauseController pauseController = pause.AddComponent<PauseController>();
            GameObject panel = Img("Panel", pause.transform, 0, 0, Screen.width, Screen.height, new Color(0, 0, 0, 0.7f)).gameObject;
            panel.AddComponent<CanvasGroup>();
            panel.SetActive(false);
            pauseController.panelObject = panel;
            // The pause button is on the canvas, not on the panel, so it shows while the panel is
            // hidden.
            Btn("Pause Button", canvas, 600, 250, 60, 60, "II", pauseController.TogglePause, main.PlayButtonClickAudio);

            // The standard buttons start hidden. The options panel built inside them saves the
            // game when closed.
            GameObject standard = Ui("Standard Buttons", panel.transform, 0, 0, 400, 500, false);
            pauseController.standardButtons = standard;
            AnimatedPanel options = OptionsPanel(standard.transform, main.SaveGame, main.PlayButtonClickAudio);
            // Five buttons stacked 90 pixels apart, from 180 down to -180, each given a hover
            // background.
            GameObject[] standardButtons = {
                Btn("Resume Button", standard.transform, 0, 180, 300, 70, "Resume", pauseController.Unpause, main.PlayButtonClickAudio).gameObject,
                Btn("Save Button", standard.transform, 0, 90, 300, 70, "Save", main.SaveGame, main.PlayButtonClickAudio).gameObject,
                Btn("Options Button", standard.transform, 0, 0, 300, 70, "Options", options.PopOpen, main.PlayButtonClickAudio).gameObject,
                Btn("Main Menu Button", standard.transform, 0, -90, 300, 70, "Main Menu", main.ReturnToMainMenu, main.PlayButtonClickAudio).gameObject,
                Btn("Buy Premium Button", standard.transform, 0, -180, 300, 70, "Buy Premium", main.BuyPremium, main.PlayButtonClickAudio).gameObject
            };
            foreach (GameObject button in standardButtons) Hover(button);
            // Options Background and the options panel were created before the buttons. Moving the
            // background last and then the panel last puts the buttons under the background and
            // the background under the panel.
            options.transform.parent.Find("Options Background").SetAsLastSibling();
            options.transform.SetAsLastSibling();

            // Notices of the shop and the case UI, outside the sub panels so both can show them.
            GameObject notifications = Img("Notifications", pause.transform, 0, 0, 500, 120, new Color(0.2f, 0, 0, 0.9f)).gameObject;
            // Clicking the notice hides it. Its two labels overlap in the same place.
            notifications.AddComponent<Button>().onClick.AddListener(() => notifications.SetActive(false));
            GameObject noRoom = Label("No Room", notifications.transform, 0, 0, 500, 120, "No room for a new part near your ship").gameObject;
            GameObject premiumOnly = Label("Premium Only", notifications.transform, 0, 0, 500, 120, "Only with premium").gameObject;
            // Hidden until the shop sets it active.
            notifications.SetActive(false);

            // The shop and the case UI are both built inside the pause panel. The shop button
            // calls Pause with the shop's object.
            DisplayUpdator shop = ShopPanelUI(panel.transform, pauseController, main, noRoom, premiumOnly, notifications);
            Btn("Shop Button", canvas, 520, 250, 80, 60, "Shop", () => pauseController.Pause(shop.gameObject), main.PlayButtonClickAudio);
            // The case UI shares the shop's DisplayUpdator.
            pauseController.caseUI = CaseUIPanel(panel.transform, pauseController, main, shop);

            // The death screen starts hidden. Play Again calls OnPlayAgain and Main Menu calls
            // ReturnToMainMenu, each followed by the click sound.
            GameObject death = Img("Death Screen", canvas, 0, 0, Screen.width, Screen.height, new Color(0, 0, 0, 0.8f)).gameObject;
            death.SetActive(false);
            DeathScreen deathScreen = death.AddComponent<DeathScreen>();
            deathScreen.fieldsText = Label("Fields", death.transform, 100, 100, 300, 200, "");
            deathScreen.fieldBestPartText = Label("Best Part", death.transform, -200, 100, 300, 200, "");
            deathScreen.fieldWalletText = Label("Wallet", death.transform, 0, -50, 300, 60, "");
            Btn("Play Again Button", death.transform, -150, -200, 250, 80, "Play Again", deathScreen.OnPlayAgain, main.PlayButtonClickAudio);
            Btn("Main Menu Button", death.transform, 150, -200, 250, 80, "Main Menu", main.ReturnToMainMenu, main.PlayButtonClickAudio);
            main.deathScreen = deathScreen;
        }

        /// <summary>
        /// Each row holds a title, the Resources paths of the part's prefab and icon, five prices
        /// and a nonPremiumTiers string. Each row is copied onto one ShopPanel, in table order.
        /// </summary>
        static readonly (string title, string prefab, string icon, int[] prices, string nonPremiumTiers)[] shopParts = {
            ("Block", "Rig/Block", "Icons/Block Icon", new[] { 5, 25, 80, 250, 800 }, "01"),
            ("Thruster", "Rig/Thruster", "Icons/Thruster Icon", new[] { 10, 40, 120, 350, 1000 }, "01"),
            ("Turret", "Rig/Turret", "Icons/Turret Icon", new[] { 10, 40, 120, 350, 1000 }, "0"),
            ("Battery", "Rig/Battery", "Icons/Battery Icon", new[] { 15, 60, 180, 500, 1500 }, "0"),
            ("ForceField", "Rig/Shield", "Icons/Shield Icon", new[] { 20, 80, 250, 700, 2000 }, "0"),
            ("Shotgun", "Rig/Shotgun", "Icons/Shotgun Icon", new[] { 20, 80, 250, 700, 2000 }, "0"),
            ("Railgun", "Rig/Railgun", "Icons/Railgun Icon", new[] { 25, 100, 300, 900, 2500 }, "0")
        };

        static DisplayUpdator ShopPanelUI(Transform parent, PauseController pauseController, Main main, GameObject noRoom, GameObject premiumOnly, GameObject notifications) {
            // The shop starts hidden, with details on the right and the list on the left.
            GameObject shopObject = Ui("Shop", parent, 0, 0, Screen.width, Screen.height, false);
            DisplayUpdator shop = shopObject.AddComponent<DisplayUpdator>();
            Transform details = Ui("Details", shopObject.transform, 350, 80, 400, 400).transform;
            shop.detailsContainer = (RectTransform)details;
            shop.textName = Label("Name", details, 0, 170, 400, 40, "");
            shop.textTier = Label("Tier", details, 0, 130, 400, 30, "");
            shop.textDescription = Label("Description", details, 0, 90, 400, 40, "");
            GameObject measure = Label("Health Measure", details, 0, 40, 400, 30, "").gameObject;
            MeasureUI measureUI = measure.AddComponent<MeasureUI>();
            // The measure's bar is 300 pixels wide and 15 below its label, with the number to its
            // right.
            measureUI.progress = (RectTransform)Img("Bar", measure.transform, 0, -15, 300, 10, Color.white).transform;
            measureUI.textNum = Label("Num", measure.transform, 170, 0, 60, 30, "");
            shop.healthMeasureUI = measureUI;
            shop.textNotes = Label("Notes", details, 0, -150, 400, 30, "");
            shop.textCost = Label("Cost", shopObject.transform, 350, -170, 200, 40, "");
            shop.textWallet = Label("Wallet", shopObject.transform, 350, -220, 200, 40, "");
            // Buy calls only DisplayUpdator.Buy, with no click sound, and pulses. Its Image is
            // kept as buttonBuy.
            Button buy = Btn("Buy Button", shopObject.transform, 350, -290, 220, 70, "Buy", shop.Buy);
            buy.gameObject.AddComponent<PulsingButton>();
            shop.buttonBuy = buy.GetComponent<Image>();
            GameObject overlay = Ui("Overlay", shopObject.transform, 0, 0, Screen.width, Screen.height);
            overlay.AddComponent<CanvasGroup>();
            shop.overlayOverride = overlay.AddComponent<OverlayOverride>();
            // The shockwave ring is built as a root object and then turned into the prefab the
            // controller spawns.
            GameObject ring = Img("UI Shockwave", null, 0, 0, 100, 100, Color.white).gameObject;
            ring.AddComponent<UIShockwave>();
            shop.shockwaveController = Ui("UI Shockwaves", shopObject.transform, 0, 0, 0, 0).AddComponent<UIShockwaveController>();
            shop.shockwaveController.prefab = Engine.MakePrefab(ring);
            shop.notificationBackground = notifications;
            shop.notificationNoRoom = noRoom;
            shop.notificationPremiumOnly = premiumOnly;
            // The shop's Close button unpauses.
            Btn("Close Button", shopObject.transform, 560, 300, 100, 60, "Close", pauseController.Unpause, main.PlayButtonClickAudio);

            // Rows are 100 pixels apart starting at y 300: Block at 300, and Railgun, the seventh,
            // at -300. Each is 90 high inside the 700-high list.
            Transform list = Ui("List", shopObject.transform, -250, 0, 700, 700).transform;
            ListFiller filler = list.gameObject.AddComponent<ListFiller>();
            for (int i = 0; i < shopParts.Length; i++) {
                ShopPanel shopPanel = Ui(shopParts[i].title, list, 0, 300 - i * 100, 700, 90).AddComponent<ShopPanel>();
                shopPanel.title = shopParts[i].title;
                // Resources.Load returns null when nothing is at the path.
                shopPanel.prefab = Resources.Load<GameObject>(shopParts[i].prefab);
                shopPanel.iconPrefab = Resources.Load<GameObject>(shopParts[i].icon);
                shopPanel.prices = shopParts[i].prices;
                shopPanel.nonPremiumTiers = shopParts[i].nonPremiumTiers;
                // Only the first row, Block, gets a title label, item slots and the link to the
                // DisplayUpdator. It also serves as the filler's template and the shop's current
                // panel; the other rows carry only their data.
                if (i == 0) {
                    filler.template = shopPanel;
                    shopPanel.panelText = Label("Title", shopPanel.transform, -290, 0, 120, 40, "");
                    shopPanel.itemSlots = new GameObject[Tier.tiers.Length];
                    for (int t = 0; t < Tier.tiers.Length; t++) {
                        // One slot per tier, 100 pixels apart from x -150, each with a price label
                        // below it and a star at its top right.
                        GameObject slot = Img("Slot " + t, shopPanel.transform, -150 + t * 100, 0, 90, 90, new Color(1, 1, 1, 0.2f)).gameObject;
                        Label("Price", slot.transform, 0, -35, 90, 20, "");
                        Img("Star", slot.transform, 35, 35, 20, 20, Color.yellow);
                        shopPanel.itemSlots[t] = slot;
                    }
                    shopPanel.displayUpdator = shop;
                    shop.currentPanel = shopPanel;
                }
            }
            return shop;
        }

        static GameObject CaseUIPanel(Transform parent, PauseController pauseController, Main main, DisplayUpdator shop) {
            // The case UI starts hidden, and so does its respin sub panel, so the regular sub
            // panel with Spin shows first. Both sub panels occupy the same position.
            GameObject caseObject = Ui("Case UI", parent, 0, 0, Screen.width, Screen.height, false);
            CaseUI caseUI = caseObject.AddComponent<CaseUI>();
            caseUI.slotsPanel = Ui("Slots", caseObject.transform, 0, 150, 700, 110);
            // The slot prefab is made from a 100-pixel square root image.
            caseUI.slotPrefab = Engine.MakePrefab(Img("Slot", null, 0, 0, 100, 100, new Color(1, 1, 1, 0.2f)).gameObject);
            caseUI.displayUpdator = shop;

            GameObject regular = Ui("Regular", caseObject.transform, 0, -100, 600, 200);
            Btn("Spin Button", regular.transform, 0, 0, 250, 80, "Spin", caseUI.TrySpin, main.PlayButtonClickAudio);
            caseUI.subPanelRegular = regular;
            GameObject respin = Ui("Respin", caseObject.transform, 0, -100, 600, 200, false);
            caseUI.respinText = Label("Respin Text", respin.transform, 0, 60, 600, 60, "");
            caseUI.displaySlot = Ui("Display Slot", respin.transform, -250, 60, 100, 100);
            // Respin and Claim have no click sound. Each gets a CanvasGroup and pulses.
            caseUI.respinButton = Btn("Respin Button", respin.transform, -150, -50, 220, 70, "Respin", caseUI.TrySpin);
            caseUI.claimButton = Btn("Claim Button", respin.transform, 150, -50, 220, 70, "Claim", caseUI.TryClaim);
            foreach (Button button in new[] { caseUI.respinButton, caseUI.claimButton }) {
                button.gameObject.AddComponent<CanvasGroup>();
                button.gameObject.AddComponent<PulsingButton>();
            }
            caseUI.subPanelRespin = respin;

            // The prize panel starts hidden, and its OK button closes it through its
            // AnimatedPanel.
            GameObject prize = Img("Prize Panel", caseObject.transform, 0, 0, 500, 300, new Color(0.1f, 0.1f, 0.2f)).gameObject;
            prize.SetActive(false);
            caseUI.prizePanel = prize.AddComponent<AnimatedPanel>();
            caseUI.prizePanelHeader = Label("Header", prize.transform, 0, 100, 480, 60, "");
            caseUI.prizePanelItemSlot = Ui("Item Slot", prize.transform, 0, 0, 100, 100);
            // Two objects here are named Close Button, one in the prize panel and one on the case
            // UI, so only their parents tell their paths apart.
            Btn("Close Button", prize.transform, 0, -110, 200, 60, "OK", caseUI.prizePanel.Close, main.PlayButtonClickAudio);
            Btn("Close Button", caseObject.transform, 560, 300, 100, 60, "Close", pauseController.Unpause, main.PlayButtonClickAudio);
            return caseObject;
        }

        static void WheelScene() {
            // The wheel scene keeps no reference to its camera.
            MainCamera(5);
            GameObject wheel = Sprite("Wheel");
            wheel.AddComponent<Rigidbody>();
            ExampleWheelController controller = wheel.AddComponent<ExampleWheelController>();
            controller.acceleration = 20f;
            // The controller gets the SpriteRenderer of the wheel's child sprite named Motion
            // Vectors.
            controller.motionVectorRenderer = Sprite("Motion Vectors", wheel.transform).GetComponent<SpriteRenderer>();
        }
    }
}
