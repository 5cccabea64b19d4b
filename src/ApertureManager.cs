/*
 * Holds the single ApertureManager instance, reads the Android screen density and shows or hides
 * two blend transforms. Awake queries DisplayMetrics through JNI on Android only, stores
 * scaledDensity, and turns the blends on for Android or the editor. The BlendActive setter applies
 * the same platform rule when changed later.
 */
using UnityEngine;

public class ApertureManager : MonoBehaviour {
	
	public Transform m_BlendLeft;
	public Transform m_BlendRight;
	
	private bool m_BlendActive;
	
	public bool BlendActive {
		get{ return m_BlendActive; }
		set
		{
			// A true value only sticks on Android or in the editor; elsewhere the blends are
			// hidden and the flag stays false.
			if(value && (Application.platform == RuntimePlatform.Android || Application.isEditor))
			{
				m_BlendActive = true;
				m_BlendLeft.gameObject.SetActiveRecursively(true);
				m_BlendRight.gameObject.SetActiveRecursively(true);
			}
			else
			{
				m_BlendActive = false;
				m_BlendLeft.gameObject.SetActiveRecursively(false);
				m_BlendRight.gameObject.SetActiveRecursively(false);	
			}
		}
	}

	
	private static ApertureManager instance = null;
	
    internal static ApertureManager Instance {
        get {
            if (instance != null)
				return instance;
			return null;
		}
    }
	
	private int dpi = 1;
	private float densityScale = 1f;
	
	void Awake () {
		// The whole using chain belongs to this if, so off Android dpi and densityScale keep their
		// default of 1.
		if(Application.platform == RuntimePlatform.Android)
		using(AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using(AndroidJavaClass cls_DisplayMetrics = new AndroidJavaClass("android.util.DisplayMetrics"))
		using(AndroidJavaObject displayMetrics = new AndroidJavaObject("android.util.DisplayMetrics"))
		using(AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
		using(AndroidJavaObject windowManager = currentActivity.Call<AndroidJavaObject>("getWindowManager"))
		using(AndroidJavaObject defaultDisplay = windowManager.Call<AndroidJavaObject>("getDefaultDisplay"))
		{
			defaultDisplay.Call("getMetrics", displayMetrics);
			dpi = displayMetrics.Get<int>("densityDpi");
			densityScale = displayMetrics.Get<float>("scaledDensity");
		}
		
		instance = this;
		
		if(Application.platform == RuntimePlatform.Android || Application.isEditor)
		{
			m_BlendActive = true;
			m_BlendLeft.gameObject.SetActiveRecursively(true);
			m_BlendRight.gameObject.SetActiveRecursively(true);
		}
		else
		{
			m_BlendActive = false;
			m_BlendLeft.gameObject.SetActiveRecursively(false);
			m_BlendRight.gameObject.SetActiveRecursively(false);	
		}
	}
	
	/// <summary>
	/// Returns the scaledDensity read in Awake, or 1 where it was not read.
	/// </summary>
	public float ModifyDeltaMousePosition()
	{
		return densityScale;
	}
}
