/*
 * Pushes a rigidbody prop when a PhysicCollision, Roar or ChilliRoar object hits it, using the
 * ZillaControl controller's velocity with a random upward part. Other rigidbodies that hit it hand
 * over their velocity and stop.
 */
using UnityEngine;

public class PhysicsObjects : MonoBehaviour
{

	Rigidbody body = null;
	CharacterController controller = null;
	public float pushFactor = 1;
	public float minUpVelocity = 0;
	public float maxUpVelocity = 1;
	// Use this for initialization
	
	void Start ()
	{
		
		body =(Rigidbody)gameObject.GetComponent(typeof(Rigidbody));
		
		controller = (CharacterController)GameObject.Find("ZillaControl").GetComponent(typeof(CharacterController));
		
	}
	
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnCollisionEnter(Collision other)
	{
		if(other.gameObject.name == "PhysicCollision" || other.gameObject.name == "Roar" || other.gameObject.name == "ChilliRoar")
		{
			// VelocityChange ignores mass. With pushFactor 2 and controller velocity x 10, x gains
			// 20. y gains a random value between minUpVelocity and maxUpVelocity, times
			// pushFactor.
			Vector3 movement = controller.velocity;
		
			movement.y = Random.Range(minUpVelocity, maxUpVelocity);
			
			
			body.AddForce(movement*pushFactor , ForceMode.VelocityChange);
		}
		else if(other.rigidbody != null)
		{
			body.AddForce(other.rigidbody.velocity , ForceMode.VelocityChange);
			
			other.rigidbody.velocity = Vector3.zero;
		}
		
	
	
	}
	
	public void Awake()
	{
		useGUILayout = false;
	}
}
