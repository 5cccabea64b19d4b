/*
 * Scrolls one texture horizontally across the two child planes ParallaxLayer1 and ParallaxLayer2.
 * Every LateUpdate it advances a shared UV offset, until Stop pauses it and Resume continues.
 */
using UnityEngine;

public class ParalaxLayer : MonoBehaviour
{
	public Texture2D texture;
	public float scrollFactor;
	float offset;
	public float standardHeightY;
	Transform thisTransform;
	Transform[] planes;
	
	public float scrollFactorY = 0.125f;
	public float minScrollY = -10.0f;
	public float maxScrollY = 10.0f;

	bool pauseEnabled = false;

	Transform zilla = null;
	// Use this for initialization
	void Start ()
	{
		thisTransform = transform;
		planes = new Transform[2];
		planes[0] = thisTransform.Find("ParallaxLayer1");
		planes[1] = thisTransform.Find("ParallaxLayer2");
		
		
		for(int i = 0; i< 2; i++)
		planes[i].renderer.material.mainTexture = texture;
		
		
		var objRef = GameObject.Find("Main Camera");
		if(objRef != null)
		{
			zilla= objRef.transform;
		}
	}
	
	public void Awake()
	{
		useGUILayout = false;
	}
	void LateUpdate()
	{
		if(pauseEnabled)
		return;

		// offset grows by scrollFactor per second and drops by 1 once it is above 1. At 0.5 per
		// second it wraps after just over two seconds. Both child planes must have been found in
		// Start.
		offset +=Time.deltaTime * scrollFactor;
		if(offset > 1)
		{
			offset--;
		}
			for(int i = 0; i<planes.Length; i++)
			planes[i].gameObject.renderer.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));

		
		if(zilla == null)
		{
			return;
		}
		
		
		Vector3 change = transform.localPosition;
		
		transform.localPosition = change;
	}

	public void Stop()
	{
		pauseEnabled = true;
	}
	public void Resume()
	{
		pauseEnabled = false;
	}
}
