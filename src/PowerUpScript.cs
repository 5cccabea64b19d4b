/*
 * When CustomCollusion reports a hit, this power-up prop counts the pickup in a statistic and
 * turns on one effect on the ZillaControl ZillaController, each with the value 5. The base prop
 * handling runs after that.
 */
using UnityEngine;

public class PowerUpScript : PropScript
{
	
	public PowerUpEffect powerUp;
	GameObject[] balls = null;
	Rigidbody[] bodys = null;
	public bool animateAlpha;
    public Color startColor = Color.white;
    public Color endColor = Color.black;
	public float blinkTime = 0.25f;
	public float animateDuration = 1.0f;
	
	
	
	public override void Start ()
	{
		base.Start();
	}
	
	
	public override void CustomCollusion()
	{
		// The destroyed check keeps a second hit from granting and counting the power-up again.
		if(destroyed == true)
		return;
		
		
		// None is treated as the star: size-up animation, colour blink settings and
		// invulnerability.
		if(powerUp == PowerUpEffect.None)
		{
			SingletonPlayer.Instance.Track("powerup_star" , 1 , true);
			ZillaController co = (ZillaController)GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController));
			co.PlayPowerUpAnim("SizeUp");
            co.SetAnimateColorAttributes(startColor, endColor, blinkTime, animateDuration, animateAlpha);
			co.SetInvulv(true, 5);
		}
		else if(powerUp == PowerUpEffect.Fly)
		{
			SingletonPlayer.Instance.Track("powerup_wing" , 1 , true);
			ZillaController co = (ZillaController)GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController));
			
			co.SetFly(true, 5);
		}
		else if(powerUp == PowerUpEffect.Chilli)
		{
			SingletonPlayer.Instance.Track("powerup_chilli" , 1 , true);
			ZillaController co = (ZillaController)GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController));
			
			co.SetChilli(true, 5);
		}
		
		base.CustomCollusion();
		
		
		
	}
	

}
