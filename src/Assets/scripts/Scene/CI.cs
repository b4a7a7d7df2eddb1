/*
 * Outside the editor, plays CI.mp4 full screen, waits 2.8 seconds and loads the Game scene; in the
 * editor, loads Game immediately.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class CI : MonoBehaviour
{
    private IEnumerator Start()
    {
        bool isMovie = true;
        if (!Application.isEditor)
        {
            Handheld.PlayFullScreenMovie("CI.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.Fill);
            yield return YieldInsturctionCache.WaitForSeconds(2.8f);
            SceneManager.LoadScene("Game", LoadSceneMode.Single);
        }
        else
        {
            SceneManager.LoadScene("Game");
        }
    }
}
