/*
 * Holds state that other scripts read and set: the level type for the next load, a no-ads flag, an
 * offline flag and an OnlineJSON.ZFHDJSON value, each behind small getters and setters.
 */
using UnityEngine;

public class Loader : MonoBehaviour
{
    public enum LevelType
    {
        Home,
        Raid,
        Meet,
        MM,
        OnlineHome,
        OnlineRaid,
        OfflineHome,
        OfflineRaid,
        OnlineBattle
    }

    /// <summary>
    /// Loading.Start reads this to pick the scene name, and each value maps to one scene.
    /// </summary>
    public LevelType leveltype;

    private OnlineJSON.ZFHDJSON zfhdjson;

    private bool noads;
    private bool offlineMode;

    public bool CheckNoAds() { return noads; }
    /// <summary>
    /// No method clears noads, so once it is set it stays true.
    /// </summary>
    public void SetNoAds() { noads = true; }

    public OnlineJSON.ZFHDJSON GetZFHDJSON()
    {
        return zfhdjson;
    }

    public void SetZFHDJSON(OnlineJSON.ZFHDJSON newjson)
    {
        zfhdjson = newjson;
    }

    public void SetOffline()
    {
        offlineMode = true;
    }
    public void SetOnline()
    {
        offlineMode = false;
    }
    public bool CheckOffline()
    {
        if (offlineMode)
        {
            return true;
        }
        return false;
    }
}
