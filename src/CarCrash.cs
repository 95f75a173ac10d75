/*
 * On each collision, passes the impact speed divided by 50 to the motor's Crash, and spawns sparks
 * at the first contact point, parented to the car.
 */
using UnityEngine;

public class CarCrash : MonoBehaviour
{
	// 汽车动力控制器
	private CarMotor motor;

	// 撞击火花
	private GameObject sparkPrefab;
	
	// 上一次出现火花的时间
	private float lastSparkTime = 0;

	void Awake()
	{
		motor = this.GetComponent<CarMotor>();
		// 撞击火花
		sparkPrefab = Resources.Load("Particle/Sparks") as GameObject;
	}

	// 汽车相撞的时候
	void OnCollisionEnter( Collision col)
	{
		motor.Crash(col.relativeVelocity.magnitude / 50);
		// 出现撞击火花
		if(Time.time > lastSparkTime + 0.2f)
		{
			GameObject spark = Instantiate(sparkPrefab, col.contacts[0].point, this.transform.rotation) as GameObject;
			spark.transform.parent = this.transform;
		
			lastSparkTime = Time.time;
		}
	}
}
