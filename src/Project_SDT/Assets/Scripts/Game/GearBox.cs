/*
 * Sets up the gear area on Awake. It chooses between the album image and the video texture as the
 * background, then shifts every gear content horizontally according to the gear position setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class GearBox : MonoBehaviour {

    [SerializeField]
    private Image backImage;

    [SerializeField]
    private RawImage videoTexture;

    [SerializeField]
    private RectTransform[] gearContents;

    protected void Awake() {
        OnSetupBGA();

        OnSetupPoisition();
    }

    protected virtual void OnSetupBGA() {
        // With video display turned off, both backgrounds are hidden.
        if(!Setting.Instance.IsVideoShowing) {
            backImage.enabled = false;
            videoTexture.enabled = false;
            return;
        }

        // Without a video URL the album art is shown instead. With a URL, only the back image is
        // hidden and the video texture keeps its current state.
        if(string.IsNullOrEmpty(User.Instance.selectedBundle.videoUrl)) {
            backImage.sprite = User.Instance.selectedBundle.album;
            backImage.enabled = true;
            videoTexture.enabled = false;
        }
        else {
            backImage.enabled = false;
        }
    }

    private void OnSetupPoisition() {
        bool isLeft = (Setting.Instance.GearPosition == 0);

        foreach(var content in gearContents) {
            // Position 0 moves content to x -560; any other value puts it at 0. Y is kept in both
            // cases.
            content.localPosition = new Vector3(isLeft ? -560.0f : 0.0f, content.localPosition.y);
        }
    }
}
