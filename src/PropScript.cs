/*
 * Drives a destructible scene prop. Start caches the optional children named Idle, Destroyed,
 * Physics and DangerSound, and leaves only Idle visible. When the player hits the prop,
 * CustomCollusion acts once per prop: it may cost the player a life, set the camera start height,
 * or destroy the prop. Destroying it adds score, records stats, plays a sound, swaps the idle
 * visuals for the destroyed ones and launches the physics debris. Start must run before
 * CustomCollusion, because it fills controller and the cached children.
 */
using UnityEngine;

public class PropScript : MonoBehaviour
{
	public string	category;
	
	protected GameObject	goDestroyed;
	protected GameObject	goIdle;
	protected GameObject	goPhysics;
	public	AudioClip[]	audioClips;

	protected Animation animDestroyed;
	protected Animation animIdle;
	public	GameObject thisGameObject;
	
	protected Collider thisCollider;
	protected ParticleEmitter[] emitter;
	protected ZillaController controller;
	protected Rigidbody body;
	public	Vector3	colliderSize;
	public	Vector3	colliderCenter;
	public	Vector3 startPosition;
	
	public float heightOffset;
	
	/// <summary>
	/// When true, a hit from a player who is neither invulnerable nor roaring costs a life instead
	/// of destroying the prop.
	/// </summary>
	public bool isHurting = true;
	protected PhysicsObjects	physicsScript;
	protected CharacterController	charController;
		
	public	ulong	scoreValue = 10;
	
	protected float playOffset;
	protected GameObject audioSource;
	/// <summary>
	/// Set on the first CustomCollusion call so later hits are ignored; nothing in this class
	/// clears it.
	/// </summary>
	protected bool destroyed;
	
	public virtual void Start()
	{
		startPosition = this.transform.position;
		thisGameObject= this.gameObject;
		// Start throws if no object named ZillaControl exists, since the lookup result is used
		// without a check.
		controller = (ZillaController)(GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController)));
		
		Transform ThisTrans;
		Object[] objects;
		
		ThisTrans = thisGameObject.transform.Find("Destroyed");
        if(ThisTrans != null)
        {
			goDestroyed	= ThisTrans.gameObject;
			animDestroyed = goDestroyed.GetComponent(typeof(Animation)) as Animation;	
	    }
	    else
	    {
	    	goDestroyed = null;	
	    }
		charController = (CharacterController)(GameObject.Find("ZillaControl").GetComponent(typeof(CharacterController)));
		objects = thisGameObject.GetComponentsInChildren(typeof(ParticleEmitter));
		emitter	= new ParticleEmitter[objects.Length];
		for(int i=0;i<objects.Length;++i)
		{
			emitter[i]	= (ParticleEmitter)objects[i];
		}
		ThisTrans = this.transform.Find("DangerSound");
		if(ThisTrans != null)
		{
			audioSource = ThisTrans.gameObject;
		}

		ThisTrans	= thisGameObject.transform.Find("Idle");
		if(ThisTrans != null)
        {
			goIdle	= ThisTrans.gameObject;
			animIdle = goIdle.GetComponent(typeof(Animation)) as Animation;			
	    }
		else
		{
			goIdle	= null;
			animIdle = null;
		}
		ThisTrans	= thisGameObject.transform.Find("Physics");
		if(ThisTrans != null)
		{
			goPhysics	= ThisTrans.gameObject;
			body		= (Rigidbody)goPhysics.GetComponent(typeof(Rigidbody));
			physicsScript= (PhysicsObjects)goPhysics.GetComponent(typeof(PhysicsObjects));
		}
		else
		{
			goPhysics	= null;
		}
		
		// Start state: only the idle visuals show, and the destroyed and physics children stay
		// hidden until CustomCollusion.
		if(goDestroyed != null) goDestroyed.SetActiveRecursively(false);
		if(goPhysics != null) goPhysics.SetActiveRecursively(false);
		if(goIdle != null) goIdle.SetActiveRecursively(true);
		
		thisCollider	= this.gameObject.collider;
	}
		
	public void Awake()
	{
		useGUILayout = false;
	}
	public void Activate()
	{
		// Any existing collider, not only a box, makes this return early, so repeated calls add at
		// most one trigger.
		if(this.collider)
		{
			return;
		}
		BoxCollider collider = (BoxCollider)this.gameObject.AddComponent(typeof(BoxCollider));
		collider.size = colliderSize;
		collider.center = colliderCenter;
		collider.isTrigger = true;		
	}
	public Vector3 GetStartPosition()
	{
		// Unity's overloaded equality makes a destroyed component equal null, which this check
		// catches. The value returned is the current position, which differs from startPosition
		// once the prop has moved.
		if(this == null)
			return Vector3.zero;
		if(transform != null)
		{
			return this.transform.position;
		}
		else
		{
			Debug.LogError("transform was null in propScript");
			return Vector3.zero;
		}

	}

	public Vector3 GetColliderSize()
	{
		return (colliderSize);
	}

	public virtual void CustomCollusion()
	{
		
		if(destroyed == true) return;
		
		destroyed = true;
		if(isHurting)
		{
			// The player loses a life and the method returns, so the prop keeps its intact visuals
			// and gives no score; the destroyed flag still blocks further hits.
			if(!controller.IsInvulvEnabled() && !controller.IsRoarActive())
			{	
				controller.PlayCrashFX();				
				controller.LoseLife();
				controller.PlayCrashBubble();
				if(this.gameObject.name.Contains("SwatTeam"))
					SingletonPlayer.Instance.Track("lose_life_swat_team", 1, true);
				else if(this.gameObject.name.Contains("SwatVan"))
					SingletonPlayer.Instance.Track("lose_life_swat_van", 1, true);
				else if(this.gameObject.name.Contains("Tank"))
					SingletonPlayer.Instance.Track("lose_life_swat_tank", 1, true);
				else if(this.gameObject.name.Contains("Helicopter"))
					SingletonPlayer.Instance.Track("lose_life_swat_chopper", 1, true);
				return;
			}
			else
			{
				// An invulnerable or roaring player destroys dangerous props, counted as enemies,
				// then falls through to scoring.
				if(category == "category_danger")
				{
					SingletonPlayer.Instance.Track("end_stat_enemys_destroyed", 1, false);
					if(this.gameObject.name.Contains("SwatTeam"))
						SingletonPlayer.Instance.Track("destroyed_swat_team", 1, true);
					else if(this.gameObject.name.Contains("SwatVan"))
						SingletonPlayer.Instance.Track("destroyed_swat_van", 1, true);
					else if(this.gameObject.name.Contains("Tank"))
						SingletonPlayer.Instance.Track("destroyed_swat_tank", 1, true);
					else if(this.gameObject.name.Contains("Helicopter"))
						SingletonPlayer.Instance.Track("destroyed_swat_chopper", 1, true);

				}
			}
		}
		else
		{
			// A harmless prop in this category only marks the camera height and scores nothing:
			// with heightOffset 30, the chapter start height is 30 and the lower death end is 18.
			if(category == "SetCamOffset")
			{
				ZillaController controller = (ZillaController)(GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController)));
				controller.chapterStartHeight = heightOffset;
				controller.SetLowerDeathEnd(heightOffset-12.0f);
				return;
			}
			else
				SingletonPlayer.Instance.Track("end_stat_objects_destroyed", 1, false);
		}
		
		controller.AddScore(scoreValue);

		TrackPropDestruction();		
		
		if(audioClips != null && audioClips.Length > 0)
		{
			SoundManager.Instance.PlaySFX(audioClips[Random.Range(0, audioClips.Length)],0.5f);
		}
		if(audioSource != null)
		{	
		       Destroy (audioSource);
		}

		// Stop and hide the idle visuals, then show and animate the destroyed ones.
		if(animIdle != null) animIdle.Stop();
		if(goIdle != null) goIdle.SetActiveRecursively(false);
		if(goDestroyed != null) goDestroyed.SetActiveRecursively(true);
		if(animDestroyed != null) animDestroyed.Play();

		
		if(emitter != null)
		{
			for(int i = 0; i < emitter.Length; ++i)
			{
				if(emitter[i] != null)
					emitter[i].emit = true;
			}
		}
		if(goPhysics != null)
		{
			goPhysics.SetActiveRecursively(true);
			// Unparented, so the debris moves under physics apart from the prop.
			goPhysics.transform.parent = null;
			if(body != null)
			{
				// The impulse keeps the player's horizontal velocity, replaces y with a random
				// upward speed, and scales everything by pushFactor; velocity (4,0,2) with up 3
				// and pushFactor 2 gives (8,6,4).
				Vector3 moveforce = charController.velocity;
				moveforce.y = Random.Range(physicsScript.minUpVelocity, physicsScript.maxUpVelocity);
				body.AddForce(moveforce * physicsScript.pushFactor, ForceMode.Impulse);
				// Integer Random.Range excludes its maximum, so the spin is -1 to -4 around z.
				body.AddTorque(0.0f, 0.0f, -Random.Range(1, 5), ForceMode.Impulse);
			}

		}
	}

	public void Destroy()
	{
		UnityEngine.Object.Destroy(thisGameObject);
	}
	
	protected void TrackPropDestruction()
	{
		// Each destruction bumps three counters: the category, the lowercased object name, and a
		// shared total.
		SingletonPlayer.Instance.Track(category, 1, false);
		SingletonPlayer.Instance.Track(gameObject.name.ToLower(), 1, false);
		SingletonPlayer.Instance.Track("destroy_prop", 1, true);

	}
	
	public void SetActive(bool flag)
	{
		// Turning the prop on also restarts the idle animation.
		this.gameObject.active = flag;
		if(goIdle != null)
			goIdle.SetActiveRecursively(flag);	
		if(flag == true && animIdle != null)
			animIdle.Play();
	}
}
