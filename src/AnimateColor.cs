/*
 * Pulses the shared material color of a set of renderers between two colors for a limited time.
 * SetAttributes sets the colors, cycle length and total duration, Play starts the clock, and
 * Update interpolates each frame until the duration runs out, then sets every renderer back to
 * white.
 */
using UnityEngine;

public class AnimateColor : MonoBehaviour {
	public Color startColor;
	public Color endColor;
	public Renderer[] animateObjects;
	public float fadeTime;
	
	bool animate = false;
	float actFadeTime;
	Color actColor;
	bool fadeIn;
	bool animateAlpha;
	float duration;
	
	// Use this for initialization
	void Start () {		
	}
	
	// Update is called once per frame
	void Update () {
		if(animate)
		{
			actFadeTime += Time.deltaTime;
			// Play does not reset the duration, so SetAttributes must run first; with the duration
			// still 0 the first frame stops and resets.
			duration -= Time.deltaTime;
			if(duration <= 0)
			{
				StopAndReset();
				return;
			}
			
			if(actFadeTime >= fadeTime)
			{
				actFadeTime -= fadeTime;
				fadeIn = !fadeIn;
			}
			actColor.r = (endColor.r-startColor.r) * (actFadeTime/fadeTime) + startColor.r;
			actColor.g = (endColor.g-startColor.g) * (actFadeTime/fadeTime) + startColor.g;
			actColor.b = (endColor.b-startColor.b) * (actFadeTime/fadeTime) + startColor.b;
			if(animateAlpha)
				actColor.a = (endColor.a-startColor.a) * (actFadeTime/fadeTime) + startColor.a;
			else
				actColor.a = 1;
			
			if(!fadeIn && animateAlpha)
			{
				// On every other cycle the alpha is mirrored: with start 0 and end 1, a quarter
				// through gives 0.25 fading in and 0.75 fading out, so alpha rises and falls while
				// RGB restarts each cycle.
				actColor.a = 1 - actColor.a;
			}
			
			foreach(Renderer r in animateObjects)
			{
				r.sharedMaterial.color = actColor;
			}
		}
	}
	
	public void Play()
	{
		animate = true;
		actFadeTime = 0;
	}
	
	public void Stop()
	{
		animate = false;
	}
	
	public void StopAndReset()
	{
		Stop();
		Reset();
	}
	
	public void Reset()
	{
		foreach(Renderer r in animateObjects)
		{
			r.sharedMaterial.color = Color.white;
		}
	}
	
	public void Resume()
	{
		animate = true;
	}
	
	public void SetAttributes(Color from, Color to, float time, float duration, bool alpha)
	{
		fadeTime = time;
		startColor = from;
		endColor = to;
		animateAlpha = alpha;
		this.duration = duration;
	}
}
