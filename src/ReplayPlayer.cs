/*
 * Moves an object along a list of recorded position and rotation samples spaced recordInterval
 * apart, and loops back to the start when the list runs out. StartReplay turns playback on and, on
 * a car body, stops its physics. FixedUpdate then turns the time elapsed since the start into a
 * sample index, loads that entry and the next one, and Replay blends between the two. Car copies
 * and their wheel models each run their own instance with their own list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReplayPlayer : MonoBehaviour
{
    [HideInInspector]
    public bool isReplay;
    public float replayStartTime;        //从第几秒开始回放，回放计数从此开始算
    public List<ReplayInfo> replayInfoList = new List<ReplayInfo>();
    /// <summary>
    /// Replaced in Start by the controller's value, so playback uses the same spacing the recorder
    /// used.
    /// </summary>
    public float recordInterval = 0.3f;
    /// <summary>
    /// Index of the entry held in lastPos and lastQuater. The pair is reloaded only when the
    /// elapsed-time index moves past it.
    /// </summary>
    private int currentReplayinfoIndex;
    private float lerpFloat;
    private Vector3 lastPos;
    private Vector3 nextPos;
    private Quaternion lastQuater;
    private Quaternion nextQuater;
    // Use this for initialization
    void Start()
    {
        recordInterval = ReplayController.GetInstance().recordInterval;
    }

    void FixedUpdate()
    {
        if (isReplay)
        {
            // The next entry after the current one must exist. Once the elapsed time passes the
            // last pair, Count-2 and Count-1, playback restarts at entry 0 with a new start time.
            if (Mathf.FloorToInt((Time.time - replayStartTime) / recordInterval) > replayInfoList.Count - 2)  //已经回放结束
            {
                // With 10 entries and a 0.1 s interval, the restart happens once the index would
                // reach 9, after 0.9 s. Entries 0 and 1 are loaded directly here, because index 0
                // would not exceed the reset value.
                replayStartTime = Time.time;
                currentReplayinfoIndex = 0;


                lastPos = new Vector3(replayInfoList[0]._posx, replayInfoList[0]._posy, replayInfoList[0]._posz);
                nextPos = new Vector3(replayInfoList[1]._posx, replayInfoList[1]._posy, replayInfoList[1]._posz);

                lastQuater = new Quaternion(replayInfoList[0]._quaterx, replayInfoList[0]._quatery, replayInfoList[0]._quaterz, replayInfoList[0]._quaterw);
                nextQuater = new Quaternion(replayInfoList[1]._quaterx, replayInfoList[1]._quatery, replayInfoList[1]._quaterz, replayInfoList[1]._quaterw);


            }
            else  // 还没回放结束
            {
                // With recordInterval 0.1, 0.35 s elapsed gives index 3, so entries 3 and 4 load.
                // If a slow step jumps the index from 1 to 4, entries 2 and 3 are skipped.
                if (Mathf.FloorToInt((Time.time - replayStartTime) / recordInterval) > currentReplayinfoIndex)
                {
                    currentReplayinfoIndex = Mathf.FloorToInt((Time.time - replayStartTime) / recordInterval);


                    lastPos = new Vector3(replayInfoList[currentReplayinfoIndex]._posx, replayInfoList[currentReplayinfoIndex]._posy, replayInfoList[currentReplayinfoIndex]._posz);
                    nextPos = new Vector3(replayInfoList[currentReplayinfoIndex + 1]._posx, replayInfoList[currentReplayinfoIndex + 1]._posy, replayInfoList[currentReplayinfoIndex + 1]._posz);

                    lastQuater = new Quaternion(replayInfoList[currentReplayinfoIndex]._quaterx, replayInfoList[currentReplayinfoIndex]._quatery, replayInfoList[currentReplayinfoIndex]._quaterz, replayInfoList[currentReplayinfoIndex]._quaterw);
                    nextQuater = new Quaternion(replayInfoList[currentReplayinfoIndex + 1]._quaterx, replayInfoList[currentReplayinfoIndex + 1]._quatery, replayInfoList[currentReplayinfoIndex + 1]._quaterz, replayInfoList[currentReplayinfoIndex + 1]._quaterw);
                }
            }

            // Fraction of the way through the current pair: 0 at its first entry, near 1 at the
            // next. At 0.35 s with index 3 this is (0.35 - 0.3) / 0.1 = 0.5.
            lerpFloat = (Time.time - replayStartTime - recordInterval * currentReplayinfoIndex) / recordInterval;

            Replay();
        }


    }

    public void StartReplay()
    {

        //这里的代码作用是防止车体碰撞以及使车体停止运动,如果是轮子对象则不会进入这里，幸好轮子和车体已经实现了同步
        if (GetComponent<CarControl>() != null)
        {
            GetComponent<CarControl>().enabled = false;
            GetComponent<AntiRollBar>().enabled = false;
            GetComponent<AirDownForce>().enabled = false;

            GetComponent<Rigidbody>().useGravity = false;
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

            transform.FindChild("BodyCollider").gameObject.SetActive(false);
            transform.FindChild("WheelColliders").gameObject.SetActive(false);
        }


        isReplay = true;
        // Elapsed replay time is measured from here; no pair is loaded yet, so the first step loads
        // entries 0 and 1.
        replayStartTime = Time.time;
        currentReplayinfoIndex = -1;

    }

    private void Replay()
    {
        // Position moves in a straight line between the two samples, while Quaternion.Slerp turns
        // the rotation along the shorter arc.
        transform.position = Vector3.Lerp(lastPos, nextPos, lerpFloat);
        transform.rotation = Quaternion.Slerp(lastQuater, nextQuater, lerpFloat);
        
    }
}
