/*
 * Keeps the player's cash and the coins still flying to the wallet. CreateBurst scatters coins
 * that count as unabsorbed cash until each reaches the wallet and calls OnCoinAbsorbed, which
 * moves it into cash. The wallet's text shows the cash; GetTargetPos gives the wallet's place in
 * the world, which the coins fly to.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinController : MonoBehaviour {
    const float activationDelay = 0.4f;

    public static int cash = 0;
    public static int unabsorbedCash = 0;
    public static GameObject walletValueUIs;

    public GameObject walletValueUI;

    void Awake() {
        walletValueUIs = walletValueUI;
        UpdateWalletText();
    }

    public static void CreateBurst(Vector2 pos, int count) {
        for (int i = 0; i < count; i++) {
            GameObject coinObject = Instantiate(ResourceLoader.prefabCoin, pos, Quaternion.identity);
            Coin coin = coinObject.GetComponent<Coin>();
            coin.vel = Random.insideUnitCircle.normalized * Random.Range(Coin.initialVelMin, Coin.initialVelMax);
            coin.spinSign = Random.value < 0.5f ? -1 : 1;
            unabsorbedCash++;
            Util.DelayedAction(activationDelay, () => {
                if (coin != null) coin.Activate();
            });
        }
    }

    public static void OnCoinAbsorbed() {
        if (unabsorbedCash > 0) {
            unabsorbedCash--;
            cash++;
        }
        UpdateWalletText();
    }

    public static void UpdateWalletText() {
        if (walletValueUIs != null) {
            walletValueUIs.GetComponent<Text>().text = string.Format("${0:n0}", cash);
        }
    }

    public static Vector2 GetTargetPos() {
        return Camera.main.ScreenToWorldPoint(walletValueUIs.transform.position);
    }
}
