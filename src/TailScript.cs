/*
 * Makes a tail segment follow another object's connect point and tilt with the vertical motion of
 * ZillaControl, within an angle limit for each segment. MyUpdate is not a Unity message, so
 * placement happens only when something calls it; Update watches one-shot animations.
 */
using UnityEngine;

public class TailScript : MonoBehaviour
{
	public Transform OtherConnectPoint;
	Transform OwnConnectPoint;
	
	Transform ParentObject;
	
	Transform thisTransform;
	public GameObject thisGameObject;
	CharacterController characterController;
	ZillaController zillaController;
	public float maxRotation;
	
	Vector3 lastVelocity;
	Vector3 actVelocity;
	Vector3 currentVelocity;
	
	public bool animPlaying;
	
	float swingFactor=15f;
	
	Animation anim;
	
	float maxAngle;
	
	// Use this for initialization
	void Start ()
	{
		thisTransform=transform;
		thisGameObject=gameObject;
		characterController = (CharacterController)GameObject.Find("ZillaControl").GetComponent(typeof(CharacterController));
		zillaController = (ZillaController)GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController));
		ParentObject=OtherConnectPoint.parent;
		OwnConnectPoint=transform.Find("Start");
		anim=(Animation)gameObject.GetComponent(typeof(Animation));
		
		if (OwnConnectPoint==null){
			Debug.Log ("Cant find Tail Connect Point");
		}
		
		// The limit grows per segment: 25, 50 and 75 degrees for Tail1 to Tail3; any other name
		// leaves it at 0.
		if (gameObject.name=="Tail1"){
			maxAngle=25;
		}else if (gameObject.name=="Tail2"){
			maxAngle=50;
		}else if (gameObject.name=="Tail3"){
			maxAngle=75;
		}
		
		anim["ScoreMultiplier"].speed=1.15f;
	}
	
	public void Awake()
	{
		useGUILayout = false;
	}	
	
	public void MyUpdate(){
		
		if (animPlaying && anim.clip==anim["ScoreMultiplier"].clip){
			return;	
		}
		
		
		
		
		Vector3 smoothedVelocity=new Vector3();
		
		lastVelocity=actVelocity;
		
		
		if (!characterController.isGrounded && !zillaController.IsSwimStateEnabled()){
			actVelocity=characterController.velocity;	
		}else{
			// On the ground or while swimming, a synthetic wave replaces the velocity: with
			// swingFactor 15 its y runs from -7.5 to 7.5.
			actVelocity=new Vector3(0,Mathf.PingPong(Time.time*30,swingFactor)-swingFactor/2,0);
		}
		
		smoothedVelocity=Vector3.SmoothDamp(lastVelocity,actVelocity,ref currentVelocity,0.1f);
		
		
		actVelocity=smoothedVelocity;
		
		thisTransform.position=OtherConnectPoint.position;
		// Tilt is 2.5 degrees per unit of vertical speed plus the parent's z angle. With maxAngle
		// 25, a target of 40 clamps to 25 and a target of 300 clamps to 335.
		float targetAngle=(-actVelocity.y*2.5f)+ParentObject.rotation.eulerAngles.z;
		targetAngle=(targetAngle+360)%360;
		if (targetAngle>maxAngle && targetAngle<180){
			targetAngle=maxAngle;
		}else if (targetAngle<360-maxAngle && targetAngle>180){
			targetAngle=360-maxAngle;
		}
		thisTransform.rotation=Quaternion.Euler(0,180,targetAngle);
	}
	// Update is called once per frame
	
	public void Update ()
	{
		if (animPlaying){
			if (!anim.isPlaying){
				animPlaying=false;
				if (anim.clip==anim["LiveLost"].clip){
					// When LiveLost finishes, the segment and its children are deactivated.
					thisGameObject.SetActiveRecursively(false);	
				}
			}
		}
	}
	
	public void SetClip(string str){
		anim.clip=anim[str].clip;	
	}
	public void StartAnimation(){
		anim.clip=anim["LiveLost"].clip;	
		anim.Play();
		animPlaying=true;
	}
	
	public void StartAnimation(string str){
		anim.clip=anim[str].clip;	
		anim.Play();
		animPlaying=true;
	}
	
	public void SetSwingFactor(float value){
		swingFactor=value;	
	}
}
