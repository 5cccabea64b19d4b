/*
 * Plays one randomly chosen clip through a slot granted by DangerSoundManager and hands the slot
 * back when stopped or destroyed.
 */
using UnityEngine;

public class AudioScript : MonoBehaviour {
	public AudioSource source;
	public Transform thisTransform;
	
	public AudioClip[] clips;
	
	private int offset = -1;
	
	public int id;

	// Use this for initialization
	void Start () {
		thisTransform = transform;
		source = (AudioSource) gameObject.GetComponent(typeof(AudioSource));
		source.volume = 0.55f;
		source.clip = clips[Random.Range(0,clips.Length)];
	}
	
	public void Play()
	{
		offset = DangerSoundManager.Instance.TrackPlaySFX(id, source.clip.length);
        // A negative offset means no slot was granted, so the clip is not played and nothing is
        // released later.
        if (offset >= 0)
            source.Play();
	}
	
	public void Stop()
	{
		if(offset >= 0)
		{
			DangerSoundManager.Instance.RemoveSFX(id, offset);
			offset = -1;
		}
		source.Stop();
	}

	public void Destroy()
	{
		if(offset >= 0)
		{
			DangerSoundManager.Instance.RemoveSFX(id, offset);
			// Resetting offset here means the OnDestroy that follows does not release the slot a
			// second time.
			offset = -1;
		}
		Object.Destroy( gameObject );
	}
	
	public void OnDestroy()
	{
		if(offset >= 0)
		{
			DangerSoundManager.Instance.RemoveSFX(id, offset);
			offset = -1;
		}
	}
}
