// Stand-in for the Sound Manager Pro audio plug-in and the game's additions to it (not available here): it plays
// nothing, but keeps its state: mute flags, the current music connection, the loaded level, pause and the last SFX.
using UnityEngine;

public enum SoundDuckingSetting { DoNotDuck }

/// <summary>The game's SFX groups played through PlayCoinFireSFX.</summary>
public enum ESFXType { COIN_IN, CARBON }

/// <summary>A level's music: the name it is played by.</summary>
public class SoundConnection
{
    public string level;
    public SoundConnection(string lvl) { level = lvl; }
}

public class SoundManager : MonoBehaviour
{
    public delegate void SongCallBack();

    static SoundManager s_instance;
    public static SoundManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                var go = new GameObject("SoundManager");
                s_instance = go.AddComponent<SoundManager>();
                DontDestroyOnLoad(go);
            }
            return s_instance;
        }
    }

    public bool mutedMusic, mutedSFX;
    public bool isFirstEnter = true;
    public bool isPaused;
    public int loadedLevel = -1;
    public SoundConnection currentConnection;
    public string lastSFX, lastSFXCap;
    /// <summary>The SFX heard now: set by a play, cleared by StopSFX and FadeSFX.</summary>
    public string currentSFX;

    void Awake() { if (s_instance == null) s_instance = this; }

    public static void PlaySFX(string clipName, bool looping = false, float delay = 0f, float volume = float.MaxValue, float pitch = float.MaxValue,
        Vector3 location = default(Vector3), SongCallBack runOnEndFunction = null, SoundDuckingSetting duckingSetting = SoundDuckingSetting.DoNotDuck,
        float duckVolume = 0f, float duckPitch = 1f)
    {
        Instance.lastSFX = Instance.currentSFX = clipName;
    }
    public static void PlaySFXOnCap(string clipName, string cappedID = null) { PlaySFX(clipName); Instance.lastSFXCap = cappedID; }
    public static void PlaySFXForBigNewsUp(string clipName) => PlaySFX(clipName);
    public static void PlayCoinFireSFX(ESFXType type) => PlaySFX(type.ToString());
    public static void StopSFX() => Instance.currentSFX = null;
    public static void FadeSFX() => Instance.currentSFX = null;

    public static void PlayConnection(SoundConnection sc, bool syncPlaybackTime = false, int trackNumber = 0) => Instance.currentConnection = sc;
    public static void PlayConnection(string levelName, bool syncPlaybackTime = false, int trackNumber = 0) => PlayConnection(new SoundConnection(levelName));
    public static void StopMusic() => Instance.currentConnection = null;
    public void HandleLevel(int level) => loadedLevel = level;

    public static void Pause() => Instance.isPaused = true;
    public static void UnPause() => Instance.isPaused = false;
    public static void MuteMusic() => Instance.mutedMusic = !Instance.mutedMusic;
    public static void MuteSFX() => Instance.mutedSFX = !Instance.mutedSFX;
}
