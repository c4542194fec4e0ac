/*
 * Logs session boundaries to DataTrackBase. Pausing the application records an EndSession entry,
 * resuming records a StartSession entry and quitting records an EndSession entry, each sent as a
 * Session event with a reason string.
 */
using UnityEngine;
using System.Collections.Generic;
using DataTrack;

public class SessionManager : MonoBehaviour {

    private const float SessionTimeThreshold = 3.0f;

    private float lastSessionTime;

    // Use this for initialization
    void Start () {


    }
	
	// Update is called once per frame
	void Update () {

    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            //暂停时记录会话结束
            Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
            dic.Add(EDataTrackType.EndSession, "Pause");

            DataTrackBase.Instance.SetEventLog(EDataTrackType.Session, dic);
        }
        else
        {
            Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
            // Resuming also uses "Pause" as its reason, so a pause and its resume share one tag,
            // while quitting uses "Quit".
            dic.Add(EDataTrackType.StartSession, "Pause");

            DataTrackBase.Instance.SetEventLog(EDataTrackType.Session, dic);

        }
    }

    void OnApplicationQuit()
    {
        Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
        dic.Add(EDataTrackType.EndSession, "Quit");

        DataTrackBase.Instance.SetEventLog(EDataTrackType.Session, dic);
    }
}
