/*
 * Holds inspector-assigned mixer snapshots and the game-start music source behind one static
 * instance set in Awake.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Script.Manager
{
    public class AudioManager : MonoBehaviour
    {
        public AudioMixerSnapshot mainSnapshotPause;
        public AudioMixerSnapshot mainSnapshotNormal;
        public AudioMixerSnapshot musicSnapshotIntro;
        public AudioMixerSnapshot musicSnapshotGameStart;
        public AudioMixerSnapshot musicSnapshotGameEnd;
        public AudioSource musicGameStart;

        static AudioManager _instance;
        public static AudioManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// musicGameStart must be assigned in the inspector, since it is stopped on every call.
        /// </summary>
        public void Initialize()
        {
            Reset();
            musicGameStart.Stop();
        }

        public void Reset()
        {
        }

        public void GameStart()
        {

        }

        public void GameEnd()
        {

        }
        public void GameIntro()
        {

        }

        void Awake()
        {
            // A later AudioManager destroys its whole GameObject, keeping the first; once that
            // first is destroyed, Unity's bool check on _instance reads false and the next Awake
            // takes over.
            if (_instance)
                Destroy(this.gameObject);
            else
                _instance = this;
        }

        void Update()
        {

        }
    }
}
