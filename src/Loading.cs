/*
 * Shows a timed loading screen. Start finds the object tagged Loader, maps its leveltype to a
 * scene name and starts StartGame. StartGame loads that scene in the background while a counter
 * climbs to 100 % and the head sprite changes at random.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour {
    public Text percents;
    public Image head;

    public ZombieData zdata;

    int progress;

    Loader loader;

    string sceneName;

    void Start()
    {
        loader = GameObject.FindGameObjectWithTag("Loader").GetComponent<Loader>();
        switch (loader.leveltype)
        {
            case Loader.LevelType.Home:
                sceneName = "Scene1";
                break;
            case Loader.LevelType.Raid:
                sceneName = "Raid";
                break;
            case Loader.LevelType.Meet:
                sceneName = "Battle";
                break;
            case Loader.LevelType.MM:
                sceneName = "MainMenu";
                break;
            case Loader.LevelType.OnlineRaid:
                sceneName = "OnlineRaid";
                break;
            case Loader.LevelType.OnlineHome:
                sceneName = "OnlineHome";
                break;
            case Loader.LevelType.OfflineRaid:
                sceneName = "OfflineRaid";
                break;
            case Loader.LevelType.OfflineHome:
                sceneName = "OfflineHome";
                break;
            case Loader.LevelType.OnlineBattle:
                sceneName = "OnlineBattle";
                break;
        }

        // WaitForSeconds runs on scaled time, so if an earlier scene left timeScale at 0 the
        // counter would never advance.
        Time.timeScale = 1f;
        StartCoroutine(StartGame());
    }
    IEnumerator StartGame()
    {
        AsyncOperation oper = SceneManager.LoadSceneAsync(sceneName);
        // Holds back activation, so the scene switches in only when the counter reaches 100,
        // whatever the real load progress is.
        oper.allowSceneActivation = false;
        do
        {
            // The counter rises in 20 steps of 5 at about 0.02 s each, so the screen lasts at
            // least about 0.4 s. The head changes at 10, 20 and so on up to 100.
            progress += 5;
            percents.text = progress.ToString() + " %";
            yield return new WaitForSeconds(0.02f);
            if (progress % 10 == 0)
            {
                ChangeHead();
            }
        }
        while (progress < 100);
        oper.allowSceneActivation = true;
        yield return null;
    }

    void ChangeHead()
    {
        // The integer Random.Range excludes 50, so indexes 0 to 49 are drawn and zdata.head needs
        // at least 50 entries.
        head.sprite = zdata.head[Random.Range(0, 50)];
    }
}
