using UnityEngine;
using System.Collections;

public class MainSceneLoader : MonoBehaviour
{
    void Start() {
		// Raised before the delay, so listeners reset while the current scene still exists.
		Events.instance.Raise(new ResetGameEvent());
    
        // This delay is to give the webview time to animate off and also
        // have it's destroy video functionality run. Destroying playing video when
        // changing scenes seems to, on occasion, cause rendering glitches.
        StartCoroutine(LoadSceneDelayOne());
    }

    IEnumerator LoadSceneDelayOne() {
        yield return new WaitForSeconds(0.25f);

		// Changing back to loadlevel since the loadlevel async stilll creates
		// rendering glitches.
		// http://stackoverflow.com/questions/14299158/images-disappear-when-re-entering-mobile-app
        if (Application.platform == RuntimePlatform.Android) {
            // Both branches load build index 1. Only Android uses the blocking call.
            Application.LoadLevel(1);
        } else {
            yield return Application.LoadLevelAsync(1);
        }
    }

}
