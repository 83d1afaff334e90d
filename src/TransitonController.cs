/*
 * Loads scenes by way of an intermediate "Transition" scene. LoadLevel records the current and
 * target scene names in static fields and loads Transition; the instance in that scene then reads
 * them in Start, shows a loading display, refreshes BGM, unloads unused assets, collects garbage
 * and loads the target. The static fields are the only hand-off, so LoadLevel must be called
 * before Transition is loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TransitonController : MonoBehaviour
{
    public static string prevScene {get;private set; }

    private const string LOG_TAG = "TRANSITION_SCENE_TAG";
    private const int LOG_MAX = 10;
    private static string nextScene;
    private static int logCnt = 0;

    public static void LoadLevel(string nextScene, bool soundStop = false, float fadeTime = 0)
    {
        prevScene = Application.loadedLevelName;
        TransitonController.nextScene = nextScene;

        if (Debug.isDebugBuild)
        {
            if (string.IsNullOrEmpty(nextScene)) Debug.Log("TransitonController LoadLevel error nextScene:" + nextScene);

            // Caps the tagged debug lines: at logCnt 11 one is removed (back to 10), one is
            // appended (11 again), so the count stays at 11.
            if (logCnt > LOG_MAX)
            {
                DebugProgressInfo.instance.RemoveTagIndexOf(LOG_TAG);
                logCnt--;
            }
            DebugProgressInfo.instance.AppendLine("[TransitonController] LoadLevel " + prevScene + " ->" + nextScene,false);
            DebugProgressInfo.instance.SetTag(LOG_TAG);
            logCnt++;
        }

        Application.LoadLevel("Transition");
    }

    IEnumerator Start()
    {
        NowLoadingObject nowloading = NowLoadingObject.CreateObject(gameObject);
        nowloading.SetShow2Hide(true);
        SoundManager.instance.RefreshLoadBgm(prevScene, nextScene);

        // Counts how many times Title has been the target.
        if ("Title".Equals(nextScene))
        {
            GlobalData.instance.titleBgMonth += 1;
        }

        // Unused assets are released before the collection and the scene load.
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();

        // With an empty name the Transition scene simply stays loaded.
        if (!string.IsNullOrEmpty(nextScene)) {
            Application.LoadLevel(nextScene);
        }
    }

    /// <summary>
    /// Only prevScene changes; nextScene keeps its last value.
    /// </summary>
    public static void DebugSetPrevScene (string sceneName)
    {
        prevScene = sceneName;
    }
}
