/*
 * Plays the game-over sequence. It starts the light, music and voice, records the failure, fades
 * the canvas group in over three seconds, and finally reveals the menu through the overridable
 * EndGameOver.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GameOver : MonoBehaviour {

    //Inspector =================================================
    [Header("GameOver")]
    [SerializeField]
    protected GameObject menuWindow;
    [SerializeField]
    private ParticleSystem lightFx;
    [SerializeField]
    private AudioSource bgm;
    [SerializeField]
    private AudioSource voice;
    [SerializeField]
    private CanvasGroup group;

    //GameOver ========================================
    public virtual void OnGameOver() {
        group.alpha = 0.0f;
        menuWindow.SetActive(false);
        lightFx.Play();
        bgm.Play();

        // The failure is recorded with the current plus mode flag before the fade starts.
        BundlePackage.userRecord.OnFailRecord(BundlePackage.closet.isPlusMode);

        StartCoroutine(IEGameOver());
    }

    private IEnumerator IEGameOver() {
        voice.Play();

        yield return new WaitForSeconds(0.3f);

        float time = 0.0f;
        float maxTime = 3.0f;

        while(true) {
            // Alpha rises linearly, so 1.5 seconds in gives 0.5, and the loop ends when the
            // clamped time reaches 3.
            time = Mathf.Clamp(time + Time.deltaTime, 0.0f, maxTime);
            group.alpha = time / maxTime;

            if(time >= maxTime) {
                break;
            }

            yield return null;
        }

        // The menu appears about 3.55 seconds after the voice starts: a 0.3 second wait, a 3
        // second fade, then a 0.25 second wait.
        yield return new WaitForSeconds(0.25f);

        EndGameOver();
    }

    protected virtual void EndGameOver() {
        menuWindow.SetActive(true);
    }
}
