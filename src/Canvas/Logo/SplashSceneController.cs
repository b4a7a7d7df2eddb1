/*
 * Shows a queued logo after half a second while loading the "Game" scene in the background, and
 * holds activation until loading reaches 0.9 and the logo sequence is marked finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashSceneController : MonoBehaviour
{
    public UITexture m_ciJalrorio;
    public UITexture m_ciDorviren;

    Queue<GameObject> m_ciList = new Queue<GameObject>();

    bool ciEnded = false;


    private void Awake()
    {
        m_ciJalrorio.gameObject.SetActive(false);
        m_ciDorviren.gameObject.SetActive(false);
    }
    // Use this for initialization
    void Start()
    {
        m_ciList.Enqueue(m_ciJalrorio.gameObject);

        RunCI();
        StartCoroutine(ChangeScene());

    }

    public void RunCI()
    {
        StartCoroutine(RunCICoroutine());
    }

    /// <summary>
    /// Each call reveals one queued logo; a call that finds the queue empty ends the sequence
    /// instead.
    /// </summary>
    public IEnumerator RunCICoroutine()
    {
        yield return YieldInsturctionCache.WaitForSeconds(0.5f);

        if (m_ciList.Count > 0)
        {
            var temp = m_ciList.Dequeue();
            temp.SetActive(true);
        }
        else
        {
            OnFinished();
        }
    }

    public void OnFinished()
    {
        ciEnded = true;
    }

    IEnumerator ChangeScene()
    {
        AsyncOperation asyncOperation =  SceneManager.LoadSceneAsync("Game");
        asyncOperation.allowSceneActivation = false;
        // Unity holds async progress at 0.9 while activation is disallowed, so this waits for that
        // and for ciEnded, which is set only when RunCI finds the queue empty or when OnFinished
        // is called.
        while (asyncOperation.progress < 0.9f || !ciEnded)
        {
            yield return YieldInsturctionCache.WaitForEndOfFrame;
        }
        asyncOperation.allowSceneActivation = true;
    }
}
