using UnityEngine;

public class AICarMotor : MonoBehaviour {
    public Transform frontTrans;
    public Transform backTrans;
    public float torque;
    public float breakTorque;

    /// <summary>
    /// Layer 8, the same layer AICar casts against for walls.
    /// </summary>
    LayerMask rayMask = 1<<8;

    RaycastHit hit;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        
	}

}
