/*
 * Runs the main game scene. Awake loads resources, finds or creates the cross-scene controller and
 * runs each subsystem's static Initialize in a fixed order. It then publishes this object and its
 * inspector references through static fields and starts the saved game. Each frame, Update runs
 * editor-only debug keys and refreshes the battery icon and hurt overlay. It also points the chase
 * camera at the local ship, autosaves every ten unscaled seconds, and passes touches that begin on
 * a Case to its OnClick. LateUpdate turns the on-screen controls into the static dPadInput,
 * dirButtonInput and fireInput values read elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Main : MonoBehaviour {
    public const int LAYER_RIG = 8;
    public const int LAYER_PLAYER_RIG = 11;

    private const float MAX_HURT_CHROMATIC_ABERRATION = 10f;
    private const float HURT_HEARTBEAT_CUTOFF = 0.5f;
    private float intensity = 0;
    private static Color initialHurtOverlayColor;

    public GameObject[] jointLineRenderers = new GameObject[4];
    public static GameObject[] sJointLineRenderers = new GameObject[4];

    public GameObject DPadObject;
    public GameObject fireButtonObject;
    public Material bulletMaterial;
    public GameObject debrisObject;
    public GameObject directionalButtonsObject;
    public GameObject batteryObject;
    public GameObject hurtOverlayObject;
    public DeathScreen deathScreen;

    public static Vector2 dPadInput = Vector2.zero, dirButtonInput = Vector2.zero;
    public static bool fireInput = false;

    public static float difficulty {get {
        // Mathf.Lerp clamps its fraction, so difficulty rises from 0.15 to 0.3 as the XP high
        // score goes from 0 to 2000 and stays flat beyond that. The difficulty option scales it by
        // up to 1.5. Example: high score 1000 gives 0.225, and an option of 1 makes that 0.3375.
        float difficulty = Mathf.Lerp(0.15f, 0.3f, RandomSpawner.xpHighScore/2000f);
        if (SaveLoad.metaFile.HasValue("optionDifficulty")) difficulty *= Mathf.Lerp(1, 1.5f, SaveLoad.metaFile.GetFloat("optionDifficulty"));

        return difficulty;
    }}

    public static GameObject instance;
    public static Main instanceCode;
    public static GameObject crossSceneController;

    AudioSingle audioHeartbeat;

    void Start() {
        UpdateBatteryIcon();

        Debug.Log(Application.persistentDataPath);
    }

    void OnApplicationPause() {
        // save the game data:
        SaveLoad.SaveAll();
    }

    void LateUpdate() {
        DoInput();
    }

    void Update() { // different from FixedUpdate, because FixedUpdate happens at the target physics framerate, while this happens at a variable framerate
        if (Application.platform == RuntimePlatform.WindowsEditor) {
            // debug controls (should be removed for releases)
            if (Input.GetKeyDown("z")) Asteroid.SpawnAsteroid(Camera.main.ScreenToWorldPoint(Input.mousePosition), 1);
            if (Input.GetKeyDown("x")) Asteroid.SpawnAsteroid(Camera.main.ScreenToWorldPoint(Input.mousePosition), 2);
            if (Input.GetKeyDown("c")) Asteroid.SpawnAsteroid(Camera.main.ScreenToWorldPoint(Input.mousePosition), 3);
            if (Input.GetKeyDown("e")) RandomSpawner.SpawnEnemy(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            if (Input.GetKeyDown("q")) CoinController.CreateBurst(Camera.main.ScreenToWorldPoint(Input.mousePosition), 10);
            if (Input.GetKeyDown("l")) Debug.Log(Physics2D.OverlapCircle(Camera.main.ScreenToWorldPoint(Input.mousePosition), 1, LayerMask.GetMask("Solid Bounding Circle")));
            if (Input.GetKeyDown("p")) RandomSpawner.GiveXP(100);

            if (Input.GetKeyDown("g")) Guide.AddDragging(3, () => Ship.local.transform.position, () => new Vector2(0, 0));
            if (Input.GetKeyDown("h")) Guide.AddTouch(3, () => Ship.local.transform.position);
            if (Input.GetKeyDown("i")) Guide.AddUITouch(3, () => CoinController.walletValueUIs.transform.position);
        }

        UpdateBatteryUI();
        UpdateHurtGraphics();

        if (Ship.local != null) {
            GetComponent<ChaseCam>().target = Ship.local.gameObject;
        }

        float curTime = Time.unscaledTime;
        // Uses unscaled time, so autosaving continues even when the game's time scale is changed.
        if (curTime - lastSave > 10) {
            SaveGame();
            lastSave = Time.unscaledTime;
        }
        // let's detect if we're clicking a case
        PersistentTouch[] persistentTouches = InputAbstraction.GetPersistentTouches();
        // The persistent touches were refreshed in the previous LateUpdate. A touch in its Began
        // phase is tested with a point overlap at its world position. The Case component is looked
        // up on the collider's root object.
        foreach (PersistentTouch touch in persistentTouches) {
            if (touch.phase == TouchPhase.Began) {
                Collider2D clickedCollider = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(touch.position));
                if (clickedCollider != null) {
                    Case curCase = clickedCollider.transform.root.GetComponent<Case>();
                    if (curCase != null) curCase.OnClick();
                }
            }
        }
    }

    private void UpdateHurtGraphics() {
        if (audioHeartbeat == null) audioHeartbeat = new AudioSingle(Audio.clipHeartbeat, false, 1, 1, null);

        float dt = Time.deltaTime;
        float healthFraction = 0f;
        // With no local ship, health counts as 0, so the overlay heads toward full strength.
        if (Ship.local != null) healthFraction = Ship.local.GetHealthFraction();

        float hurtFraction = 1 - healthFraction;
        // The square root makes the overlay react strongly to early damage. Example: 25% damage
        // gives 0.5.
        hurtFraction = Mathf.Pow(hurtFraction, 0.5f);
        // A sawtooth in the range -0.5 to 0.5 repeating every 2/3 second, that is 90 beats a
        // minute. It is turned into an angle and then into a sine pulse between 0 and 1.
        float heartbeatFactor = (Time.time*1.5f + 0.5f)%1 - 0.5f;
        float heartbeatT = heartbeatFactor * 2 * Mathf.PI;
        float heartbeatIntensity = (Mathf.Sin(heartbeatT)+1)/2;
        heartbeatIntensity *= hurtFraction;
        // The target is halfway between the steady hurt level and the pulse. Example: a hurt level
        // of 0.5 swings the target between 0.25 and 0.5.
        float targetIntensity = Mathf.Lerp(hurtFraction, heartbeatIntensity, 0.5f);
        // Eases toward the target at a rate of 3 per second. At 60 fps each frame closes 5% of the
        // gap. Tiny values snap to 0, so the overlay becomes fully clear.
        intensity = Mathf.Lerp(intensity, targetIntensity, 3 * dt);
        if (intensity < 0.001f) intensity = 0;

        // Only alpha is scaled. The color stays the one the overlay had when Awake captured it.
        hurtOverlayObject.GetComponent<Image>().color = initialHurtOverlayColor * new Color(1, 1, 1, intensity);
    }

    void DoInput() {
        // Refreshes the shared touch and mouse state before the on-screen controls are read.
        InputAbstraction.LateUpdate();
        if (DPadObject != null) {
            dPadInput = DPadObject.GetComponent<DPad>().GetOutput();
            // Snaps the D-pad direction to the nearest of four 90° axes and keeps its length.
            // Example: 0.6,0.8 is at 53°, rounds to 90° and becomes 0,1. Cos 90° is not exactly
            // zero, hence the clamps below. A zero input stays zero.
            float ang = Mathf.Atan2(dPadInput.y, dPadInput.x) * Mathf.Rad2Deg;
            ang = Mathf.Round(ang / 90) * 90;
            ang *= Mathf.Deg2Rad;
            dPadInput = new Vector2(Mathf.Cos(ang), Mathf.Sin(ang)) * dPadInput.magnitude;

            if (Mathf.Abs(dPadInput.x) < 0.001f) dPadInput.x = 0;
            if (Mathf.Abs(dPadInput.y) < 0.001f) dPadInput.y = 0;
        }
        if (fireButtonObject != null) fireInput = fireButtonObject.GetComponent<CallbackButton>().pressed;
        if (directionalButtonsObject != null) {
            int up = directionalButtonsObject.transform.Find("Up").GetComponent<CallbackButton>().pressed ? 1 : 0;
            int down = directionalButtonsObject.transform.Find("Down").GetComponent<CallbackButton>().pressed ? 1 : 0;
            int left = directionalButtonsObject.transform.Find("Left").GetComponent<CallbackButton>().pressed ? 1 : 0;
            int right = directionalButtonsObject.transform.Find("Right").GetComponent<CallbackButton>().pressed ? 1 : 0;
            int ul = directionalButtonsObject.transform.Find("Up Left").GetComponent<CallbackButton>().pressed ? 1 : 0;
            int ur = directionalButtonsObject.transform.Find("Up Right").GetComponent<CallbackButton>().pressed ? 1 : 0;
            int dl = directionalButtonsObject.transform.Find("Down Left").GetComponent<CallbackButton>().pressed ? 1 : 0;
            int dr = directionalButtonsObject.transform.Find("Down Right").GetComponent<CallbackButton>().pressed ? 1 : 0;

            // Each axis adds the three buttons on one side and subtracts the three on the other,
            // then applies Util.Sign. Example: Up plus Up Right gives sums of 1 for x and 2 for y.
            dirButtonInput.x = Util.Sign(right + ur + dr - left - ul - dl);
            dirButtonInput.y = Util.Sign(up + ur + ul - down - dl - dr);
        }
    }

    void Awake() {
        // Runs first, since the fallback Instantiate below uses
        // ResourceLoader.prefabCrossSceneController.
        ResourceLoader.LoadAll();
        crossSceneController = GameObject.FindGameObjectWithTag("Cross Scene");
        if (crossSceneController == null) crossSceneController = GameObject.Instantiate(ResourceLoader.prefabCrossSceneController);
        // The static flag keeps AdManagement.Initialize to once per run, even when this scene
        // loads again.
        if (!CrossSceneController.allLoadedInMain) {
            CrossSceneController.allLoadedInMain = true;
            AdManagement.Initialize();
        }

        PartBase.Initialize();
        Ship.Initialize();
        Fireable.Initialize();
        Blueprint.Initialize();
        RandomSpawner.Initialize();
        Buff.Initialize();
        InputAbstraction.Initialize();
        BackgroundMover.Initialize();
        Case.Initialize();

        instance = gameObject;
        instanceCode = this;
        FiringUtil.sDebrisObject = debrisObject;

        sJointLineRenderers = jointLineRenderers;
        // Captured before any alpha change, so UpdateHurtGraphics always scales the original
        // color.
        initialHurtOverlayColor = hurtOverlayObject.GetComponent<Image>().color;
        // re-enable the hurt overlay after it was made visible in the editor:
        hurtOverlayObject.SetActive(true);

        // load the game data:
        SaveLoad.StartGame();

        // Starts the ten-second autosave interval from the end of loading.
        lastSave = Time.unscaledTime;
    }

    void FixedUpdate() {
    }

    float lastChargeFraction = float.NaN;
    static float lastSave = 1000000;

    static void TorqueTo(float delta, Rigidbody2D rb, float ang) {
        float angNeeded = ang - rb.rotation;
        angNeeded = Util.FixEulerAng(angNeeded);
        float curAngVelocity = rb.angularVelocity * 1f;
        // Steers toward the target angle and adds damping. Example: delta 0.02, at rest and 90°
        // off gives 54, and the 0.9 damping factor makes it 48.6.
        float targetVel = curAngVelocity + angNeeded * 30 * delta;
        targetVel -= targetVel * 5f * delta;
        rb.angularVelocity = targetVel;
    }

    void OnPostRender() {
        // Unity calls OnPostRender only on scripts attached to a camera, so bullets are drawn
        // after that camera renders.
        DrawBullets();
    }

    private void DrawBullets() {
        FiringUtil.DrawBullets();
    }

    private void UpdateBatteryUI() {
        if (batteryObject == null) return;
        if (Ship.local != null) UpdateBatteryIcon();
        else batteryObject.SetActive(false);
    }

    private void UpdateBatteryIcon() { // this includes visibility
        // get the values from the current ship
        Ship ship = Ship.local;

        Vector2 pair = ship.GetBatteryChargeData();
        float batteryCharge = pair.x;
        float batteryChargeMax = pair.y;

        // The icon is redrawn only when the fraction changes. lastChargeFraction starts as NaN,
        // and NaN never equals anything, so the first call always updates. A zero maximum also
        // gives NaN, which hides the icon on every call.
        float chargeFraction = batteryCharge/batteryChargeMax;
        if (lastChargeFraction != chargeFraction) { // update
            lastChargeFraction = chargeFraction;
            if (batteryChargeMax > 0) {
                batteryObject.SetActive(true);
                Transform fill = batteryObject.transform.Find("Fill");
                RawImage fillImage = fill.GetComponent<RawImage>();
                Rect fillRect = fillImage.uvRect;
                // Shifts the fill texture's UV origin. A full charge gives 0 and a half charge
                // gives 0.5.
                fillRect.x = 1 - chargeFraction;
                fillImage.uvRect = fillRect;
            }
            else {
                batteryObject.SetActive(false);
            }
        }
    }

    void OnDrawGizmos() {
        Ship ship = Ship.local;
        if (ship != null) {
            GameObject shipObject = ship.gameObject;

            Gizmos.color = Color.cyan;
            foreach (var item in ship.joints) {
                // item.Key is the joint data
                JointData data = item.Key;
                Vector3 localPos = data.pos;
                // Joint positions are local to the ship, so they are converted to world space
                // before drawing.
                Gizmos.DrawSphere(shipObject.transform.TransformPoint(localPos), 0.05f);
            }
        }

        Gizmos.color = Color.white;
        // The radius of 1 matches the OverlapCircle used by the editor debug key.
        Gizmos.DrawWireSphere(Camera.main.ScreenToWorldPoint(Input.mousePosition), 1);
    }

    public void PlayButtonClickAudio() {
        Audio.PlayOnChannel(Audio.clipButtonClick, false, Audio.channelButtonClick, 1, 1, false);
    }

    public void PlayErrorAudio() {
        Audio.PlayOnChannel(Audio.clipError, false, Audio.channelButtonClick, 1, 1, false);
    }

    public void BuyPremium() {
        // crossSceneController is set in Awake, and this call expects an InAppPurchases component
        // on it.
        InAppPurchases iapController = crossSceneController.GetComponent<InAppPurchases>();
        iapController.BuyPremium();
    }

    public void SaveGame() {
        SaveLoad.SaveAll();
    }

    public void ReturnToMainMenu() {
        SceneManager.LoadScene("mainmenu");
    }
}
