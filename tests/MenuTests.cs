// Jobs of the main menu: start, options, play, premium, and the menu's smaller scripts.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests {
    /// <summary>
    /// Makes a new DatFile over meta.dat on each call, so the asserts read what was saved to disk
    /// rather than going through SaveLoad.metaFile, the instance the game writes to.
    /// </summary>
    static DatFile Meta() { return new DatFile("meta.dat"); }

    [Fact]
    public void MainMenuMakesTheCrossSceneControllerOnceAndClicks() {
        Play.Start("mainmenu");
        Play.Do("frames 5");
        // After the menu's first frames exactly one object carries the Cross Scene tag; the same
        // check after the second Start shows that loading the menu again does not add a second
        // one.
        Assert.Single(GameObject.FindGameObjectsWithTag("Cross Scene"));
        Assert.NotNull(SaveLoad.metaFile);
        // The third argument is a precision in decimal places, so the button click clip must last
        // 0.15 seconds to three places.
        Assert.Equal(0.15f, Audio.GetClipDuration(Audio.clipButtonClick), 3);
        Play.Do("click \"Canvas/Options Button\"", "frames 2");
        Assert.True(Play.Playing("low impact"));
        Play.Start("mainmenu");
        Play.Do("frames 5");
        Assert.Single(GameObject.FindGameObjectsWithTag("Cross Scene"));
        Play.NoErrors();
    }

    [Fact]
    public void OptionsSaveToMetaLoadBackAndZoomTheCamera() {
        try {
            Play.Start("mainmenu");
            // Zoom 0 is set and the demo played first, so plainSize is the camera size with no
            // zoom to compare against. Play.Start deletes only the saved game, so options in
            // meta.dat carry over into the next Start.
            Play.Do("click \"Canvas/Options Button\"", "frames 40", "slide \"Canvas/Options/Zoom Slider\" 0",
                "click \"Canvas/Options/Close Button\"", "frames 40", "click \"Canvas/Play Button\"", "frames 200");
            float plainSize = Camera.main.orthographicSize;
            Play.Start("mainmenu");
            Play.Do("click \"Canvas/Options Button\"", "frames 40", "slide \"Canvas/Options/Zoom Slider\" 0.5",
                "slide \"Canvas/Options/Difficulty Slider\" 0.8", "click \"Canvas/Options/Close Button\"", "frames 40");
            // Closing the options panel is enough to get both slider values into meta.dat; no
            // other save step runs before these reads.
            Assert.Equal(0.5f, Meta().GetFloat("optionZoom"));
            Assert.Equal(0.8f, Meta().GetFloat("optionDifficulty"));
            // With xpHighScore 0 this expects 0.15 × 1.4 = 0.21, and with 2000 it expects 0.3 ×
            // 1.4 = 0.42, compared to four decimal places.
            Assert.Equal(Mathf.Lerp(0.15f, 0.3f, RandomSpawner.xpHighScore / 2000f) * 1.4f, Main.difficulty, 4);
            Play.Start("mainmenu");
            Play.Do("click \"Canvas/Options Button\"", "frames 40");
            Assert.Equal(0.5f, Play.Get<Slider>("Canvas/Options/Zoom Slider").value);
            Assert.Equal(0.8f, Play.Get<Slider>("Canvas/Options/Difficulty Slider").value);
            Play.Do("click \"Canvas/Options/Close Button\"", "frames 40", "click \"Canvas/Play Button\"", "frames 200");
            // Zoom 0.5 must give 1.5 times the unzoomed size, compared to one decimal place.
            Assert.Equal(plainSize * 1.5f, Camera.main.orthographicSize, 1);
            Play.NoErrors();
        } finally {
            // Runs even when an assert fails, so later tests that share DataDir do not start with
            // this test's options.
            SaveLoad.metaFile.ClearValue("optionZoom");
            SaveLoad.metaFile.ClearValue("optionDifficulty");
            SaveLoad.metaFile.Flush();
        }
    }

    [Fact]
    public void PlayFadesIntoTheDemoAndTheTransitionGoes() {
        Play.Start("mainmenu");
        // The reference is taken before the click. Unity's == reports a destroyed object as equal
        // to null, so the later checks tell whether the overlay still exists: it survives the
        // switch to demo and is gone 40 frames later.
        GameObject transition = Engine.Roots().Last(o => o.name == "Transition");
        Play.Do("frames 5", "click \"Canvas/Play Button\"", "frames 20");
        // Twenty frames after the click, the menu is still active and the overlay is more than
        // half opaque; after 20 more frames the demo is active.
        Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
        Assert.True(transition.GetComponent<Image>().color.a > 0.5f);
        Play.Do("frames 20");
        Assert.Equal("demo", SceneManager.GetActiveScene().name);
        Assert.NotNull(Ship.local);
        Assert.True(transition != null);
        Play.Do("frames 40");
        Assert.True(transition == null);
        Play.NoErrors();
    }

    [Fact]
    public void PremiumIsDeclinedByTheStoreAndRestoredOnlyOnApplePlatforms() {
        Play.Start("mainmenu");
        string log = Play.Do("frames 2", "click \"Canvas/Buy Premium Button\"", "frames 2");
        Assert.Contains("PurchaseFailureReason: PaymentDeclined", log);
        Assert.False(InAppPurchases.hasBoughtPremium);
        // On the default LinuxPlayer platform, restoring is refused outright. On IPhonePlayer the
        // restore goes ahead but still grants no premium.
        Assert.Contains("Not supported on this platform", Play.Do("click \"Canvas/Restore Purchases Button\""));
        Play.Start("mainmenu", platform: "IPhonePlayer");
        Assert.Contains("RestorePurchases continuing: True", Play.Do("frames 2", "click \"Canvas/Restore Purchases Button\""));
        Assert.False(InAppPurchases.hasBoughtPremium);

        // The paying store, played by the test: the menu's premium buttons switch.
        InAppPurchases store = Object.FindObjectOfType<InAppPurchases>();
        int cash = CoinController.cash;
        try {
                // Plays the part of a store that accepts, by calling ProcessPurchase directly with
                // a premium non-consumable product. The menu must then grey out the button,
                // relabel it and add 10000 cash.
                store.ProcessPurchase(new PurchaseEventArgs(new Product(new ProductDefinition("premium", ProductType.NonConsumable), true)));
                Play.Do("frames 2");
                Button premium = Play.Get<Button>("Canvas/Buy Premium Button");
                Assert.False(premium.interactable);
                Assert.Equal("Premium\nPurchased", premium.GetComponent<Text>().text);
                Assert.Equal(cash + 10000, CoinController.cash);
        } finally {
            // Resets the static premium flag and the cash, then saves meta, so the purchase does
            // not leak into other tests.
            InAppPurchases.hasBoughtPremium = false;
            CoinController.cash = cash;
            SaveLoad.SaveMeta();
        }
        Play.NoErrors();
    }

    [Fact]
    public void MenuDecorationsMove() {
        Play.Start("mainmenu");
        // The enter command hovers the pointer over the button without clicking. After 120 frames
        // the spinner must stand at 315 degrees and the hover overlay must be showing.
        Play.Do("frames 1", "enter \"Canvas/Options Button\"", "frames 120");
        Assert.Equal(315f, Play.Find("Spinner").transform.eulerAngles.y, 0);
        Assert.True(Play.Get<Image>("Canvas/Options Button/Hover").color.a > 0.25f);
        Play.Do("exit \"Canvas/Options Button\"", "frames 60");
        Assert.Equal(0f, Play.Get<Image>("Canvas/Options Button/Hover").color.a);
        Assert.Equal(9f, Play.Find("Spinning Background").transform.eulerAngles.z, 0);
        Assert.NotEqual(1f, Play.Find("Canvas/Buy Premium Button").transform.localScale.x);
        int stars = 0;
        // Shooting stars come and go, so 300 single frames are polled and the highest child count
        // is kept.
        for (int i = 0; i < 300; i++) {
            Play.Do("frames 1");
            stars = Mathf.Max(stars, Play.Find("Shooting Stars").transform.childCount);
        }
        Assert.True(stars > 0);
        Assert.NotEqual(0f, Play.Find("Particles").transform.eulerAngles.z);
        PBWindow window = Object.FindObjectOfType<PBWindow>();
        // The PBWindow camera must render into the very texture its material shows.
        Assert.Same(window.cam.targetTexture, window.mat.mainTexture);
        Play.Do("click \"Canvas/Options Button\"", "frames 5");
        // Five frames after opening, the options panel must be partway through its scale-up,
        // strictly between 0.01 and 0.99.
        Assert.InRange(Play.Find("Canvas/Options").transform.localScale.x, 0.01f, 0.99f);
        Play.Do("frames 40", "click \"Canvas/Options/Close Button\"", "frames 40");
        Assert.False(Play.Find("Canvas/Options").activeSelf);
        Play.NoErrors();
    }
}
