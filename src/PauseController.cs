/*
 * Pauses the game by flipping a static flag that also pauses audio and sets the time scale to 0. A
 * CanvasGroup panel fades in or out using unscaled time, so the fade still runs while paused.
 * Pausing shows one sub panel, hides its siblings and calls SaveLoad.SaveAll. Unpausing only flips
 * the state back.
 */
using UnityEngine;
using UnityEngine.UI;


public class PauseController : MonoBehaviour {
    
    /// <summary>
    /// Set in Start; with several controllers, the last one to start is kept.
    /// </summary>
    public static PauseController instance;
    public static bool paused { get; private set; }

    public GameObject panelObject;
    public GameObject standardButtons;
    public GameObject caseUI;

    float alpha;
    public float fadeTime = 0.2f;

    public void TogglePause(){
        if(paused){
            Unpause();
        }else{
            Pause();
        }
    }

    void FlipPauseState(){
        paused = !paused;
        AudioListener.pause = paused;
        Time.timeScale = paused ? 0f : 1f;
    }

    // Hide all other sub panels
    public void Pause(GameObject subPanel){
        // While already paused this does nothing, so a second Pause cannot switch sub panels or
        // save again.
        if(!paused){
            FlipPauseState();
            for( int i = 0; i < panelObject.transform.childCount; ++i ) {
                panelObject.transform.GetChild( i ).gameObject.SetActive(false);
            }
            subPanel.SetActive(true);
            SaveLoad.SaveAll();
        }
    }

    public void Pause(){
        Pause(standardButtons);
    }

    public void Unpause(){
        if(paused){
            FlipPauseState();
        }
    }

    void Start() {
        instance = this;
        // paused is static, so it is reset here along with audio and time scale.
        Unpause();
    }

    void Update() {
        var dt = Time.unscaledDeltaTime;
        // With fadeTime 0.2 the rate is 5 per second, so alpha goes from 0 to 1 in 0.2 s of real
        // time.
        float alphaChangeRate = (1f / fadeTime);
        if(paused){
            alpha += alphaChangeRate * dt;
        }else{
            alpha -= alphaChangeRate * dt;
        }
        alpha = Mathf.Clamp01(alpha);
        
        var panel = panelObject.GetComponent<CanvasGroup>();
        panel.alpha = alpha;
        bool panelState = panelObject.activeSelf;
        bool shouldPanelActive = alpha > 0;
        if(panelState != shouldPanelActive) {
            // Before the panel is deactivated, every UIHoverBackground under this object gets
            // HoverEnd.
            if(!shouldPanelActive){
                var hovers = GetComponentsInChildren<UIHoverBackground>();
                foreach(var hover in hovers) {
                    hover.HoverEnd();
                }
            }
            panelObject.SetActive(shouldPanelActive);
        }
    }
}
