/*
 * Pins an animated driver's hands to targets on the steering wheel and its feet to targets inside
 * the car interior, using the animator's IK goals. Start looks up the four target transforms once
 * by going two parents up and down a fixed chain of child names. OnAnimatorIK, which Unity calls
 * during the animator's IK pass, then either applies those goals at full weight or releases them,
 * depending on ikActive.
 */
using UnityEngine;

public class IKController : MonoBehaviour
{
	
	protected Animator animator;
	public bool ikActive = false;
	
	Transform leftHandObj ;
	Transform rightHandObj;
	Transform leftFootObj ;
	Transform rightFootObj ;


	void Start ()
	{
		// Stays null if no Animator is on this object; OnAnimatorIK then does nothing.
		animator = GetComponent<Animator> ();

		// The chain expects this object to sit two levels below the car root. If a name along it
		// is missing, the next FindChild call runs on null and throws.
		leftHandObj = transform.parent.parent.FindChild ("MainBody").FindChild ("InnerView").FindChild ("SteeringWheelParent").FindChild ("SteeringWheel").FindChild ("leftHandIK");
		rightHandObj = transform.parent.parent.FindChild ("MainBody").FindChild ("InnerView").FindChild ("SteeringWheelParent").FindChild ("SteeringWheel").FindChild ("rightHandIK");
		leftFootObj = transform.parent.parent.FindChild ("MainBody").FindChild ("InnerView").FindChild ("leftFootIK");
		rightFootObj = transform.parent.parent.FindChild ("MainBody").FindChild ("InnerView").FindChild ("rightFootIK");
	}

	void OnAnimatorIK ()
	{
		if (animator) {
			
			//if the IK is active, set the position and rotation directly to the goal. 
			if (ikActive) {
				
				// A weight of 1 lets the goal fully replace the animated pose for that limb, for
				// both position and rotation.
				animator.SetIKPositionWeight (AvatarIKGoal.RightHand, 1.0f);
				animator.SetIKRotationWeight (AvatarIKGoal.RightHand, 1.0f);  
				
				animator.SetIKPositionWeight (AvatarIKGoal.LeftHand, 1.0f);
				animator.SetIKRotationWeight (AvatarIKGoal.LeftHand, 1.0f);  
				
				animator.SetIKPositionWeight (AvatarIKGoal.RightFoot, 1.0f);
				animator.SetIKRotationWeight (AvatarIKGoal.RightFoot, 1.0f);
				
				animator.SetIKPositionWeight (AvatarIKGoal.LeftFoot, 1.0f);
				animator.SetIKRotationWeight (AvatarIKGoal.LeftFoot, 1.0f);  
				
				// Target positions are read again on every IK pass, so the hands follow the wheel
				// transform whenever it moves.
				if (rightHandObj != null) {
					animator.SetIKPosition (AvatarIKGoal.RightHand, rightHandObj.position);
					animator.SetIKRotation (AvatarIKGoal.RightHand, rightHandObj.rotation);
				}        
				
				if (leftHandObj != null) {
					animator.SetIKPosition (AvatarIKGoal.LeftHand, leftHandObj.position);
					animator.SetIKRotation (AvatarIKGoal.LeftHand, leftHandObj.rotation);
				}        
				
				if (rightFootObj != null) {
					animator.SetIKPosition (AvatarIKGoal.RightFoot, rightFootObj.position);
					animator.SetIKRotation (AvatarIKGoal.RightFoot, rightFootObj.rotation);
				}     
				
				if (leftFootObj != null) {
					animator.SetIKPosition (AvatarIKGoal.LeftFoot, leftFootObj.position);
					animator.SetIKRotation (AvatarIKGoal.LeftFoot, leftFootObj.rotation);
				}  
			}
			
			//if the IK is not active, release the hands and feet from their goals
			else {            
				
				animator.SetIKPositionWeight (AvatarIKGoal.RightHand, 0);
				animator.SetIKRotationWeight (AvatarIKGoal.RightHand, 0);  
				animator.SetIKPositionWeight (AvatarIKGoal.LeftHand, 0);
				animator.SetIKRotationWeight (AvatarIKGoal.LeftHand, 0);  
				animator.SetIKPositionWeight (AvatarIKGoal.RightFoot, 0);
				animator.SetIKRotationWeight (AvatarIKGoal.RightFoot, 0);
				animator.SetIKPositionWeight (AvatarIKGoal.LeftFoot, 0);
				animator.SetIKRotationWeight (AvatarIKGoal.LeftFoot, 0);  
			}
		}
	}
}
