/*
 * Ends a run. It deletes the saved game, saves the meta data, fills the score, best-part and cash
 * texts and shows a death ad. The panel then appears half a second later in real time. OnPlayAgain
 * clears the per-run counters and reloads the current scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DeathScreen : MonoBehaviour {

    public Text fieldsText;
    public Text fieldBestPartText;
    public Text fieldWalletText;

    public void OnDeath()
    {
        SaveLoad.DeleteGame();
        SaveLoad.SaveMeta();

        fieldsText.text = string.Format("{0:n0}\n{1:n0}\n{2:n0}\n{3:n0}", Ship.kills, Ship.killsTotal, RandomSpawner.xp, RandomSpawner.xpHighScore);
        fieldBestPartText.text = Ship.bestPartPrefab.GetDisplayName() + "\n\n\n\n";
        fieldBestPartText.color = Tier.tiers[Ship.bestPartTier].color;
        fieldWalletText.text = string.Format("${0:n0}", CoinController.cash);

        AdManagement.OnDeathAd();

        // The delay runs as a coroutine on Main.instanceCode, so it does not need this panel to be
        // active already.
        Util.DelayedAction(0.5f, () =>
        {
            gameObject.SetActive(true);
        });
    }

    public void OnPlayAgain()
    {
        Ship.kills = 0;
        RandomSpawner.xp = 0;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
