using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Appends this object's world pose at a fixed interval while the race is recording.
/// </summary>
public class ReplayRecorder : MonoBehaviour
{
    public List<ReplayInfo> replayInfoList = new List<ReplayInfo>();
    public float recordInterval = 0.3f;

    private Transform lfWheel;
    private Transform rfWheel;
    private Transform lrWheel;
    private Transform rrWheel;


    private float lastRecordTime;
    private RaceController rc;

    // Use this for initialization
    void Start()
    {
        // Entry 0 is always the pose at Start, taken whether or not recording is on.
        RecordInfo();
        // The interval comes from the controller so recorder and player agree.
        recordInterval = ReplayController.GetInstance().recordInterval;
        rc = RaceController.getInstance();
    }

    // Update is called once per frame

    void Update()
    {
        // Samples fall on the first frame after the interval passes; the next one is due an
        // interval after this one was due, so they keep the exact spacing that playback assumes.
        if (rc.isRecording && Time.time > recordInterval + lastRecordTime)
        {
            float dueTime = recordInterval + lastRecordTime;
            RecordInfo();
            lastRecordTime = dueTime;
        }
    }

    private void RecordInfo()
    {
        ReplayInfo info = new ReplayInfo();
        info._posx = transform.position.x;
        info._posy = transform.position.y;
        info._posz = transform.position.z;

        info._quaterx = transform.rotation.x;
        info._quatery = transform.rotation.y;
        info._quaterz = transform.rotation.z;
        info._quaterw = transform.rotation.w;

        replayInfoList.Add(info);
        lastRecordTime = Time.time;
    }
}
