/*
 * Keeps level props and sound emitters idle until the reference position approaches, then wakes,
 * tests and retires them by x distance. AddObjects, AddObjectsBg and AddAudio sort incoming arrays
 * by x ascending into waiting lists. Update moves items from the front of each waiting list into
 * its active list once they are within 30 units ahead. It then runs box overlap tests that call
 * CustomCollusion and destroys props left far behind. The single shared instance keeps its lists
 * until Clear is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool
{
	List<PropScript> waitingObjects = new List<PropScript>();
	List<PropScript> activeObjects = new List<PropScript>();
	
	List<PropScript> waitingObjectsBg = new List<PropScript>();
	List<PropScript> activeObjectsBg = new List<PropScript>();
	
	
	
	List<AudioScript> waitingAudios = new List<AudioScript>();
	List<AudioScript> activeAudios = new List<AudioScript>();
	
	float activateOffset = 20.0f;
	float deactivateOffset = 10.0f;
	
	bool sfxEnabled = false;
	
	#region singelton
	static ObjectPool _instance = null;

	/// <summary>
	/// Created on first access and never replaced. Clear empties its lists instead.
	/// </summary>
	internal static ObjectPool Instance
	{
		get {

			if (_instance == null)
				_instance = new ObjectPool();
			
			return _instance;
		}
		
		
	}
	#endregion

	public void AddObjects(PropScript[] newObjects)
	{
		SortArray(ref newObjects);
		foreach(PropScript thisOne in newObjects)
		{
			thisOne.SetActive(false);
			waitingObjects.Add(thisOne);
		}
	}
	
	public void Clear()
	{
		waitingObjects.Clear();
		activeObjects.Clear();
		waitingObjectsBg.Clear();
		activeObjectsBg.Clear() ;
		waitingAudios.Clear() ;
		activeAudios.Clear(); 
	}
	
	public void AddObjectsBg(PropScript[] newObjects)
	{
		SortArray(ref newObjects);
		foreach(PropScript thisOne in newObjects)
		{
			thisOne.SetActive(false);
			waitingObjectsBg.Add(thisOne);
		}
	}
	
	/// <summary>
	/// Sounds stay enabled unless sfx_volume is negative. A missing key reads as 0, which keeps
	/// them on. The flag is recomputed on every AddAudio call.
	/// </summary>
	public void AddAudio(AudioScript[] newObjects)
	{
		sfxEnabled = true;
		var sfxVolume = PlayerPrefs.GetFloat("sfx_volume");
		if(sfxVolume < 0.0f)
		{
			sfxEnabled = false;
		}
		
		SortAudioArray(ref newObjects);
		foreach(AudioScript thisOne in newObjects)
		{
			waitingAudios.Add(thisOne);
		}
	}
	
	/// <summary>
	/// pos is the reference point and size a half-extent box around it. While roarActive, the box
	/// becomes roarSize for both loops and background props are tested too. Otherwise background
	/// props are neither tested nor destroyed.
	/// </summary>
	public void Update(Vector3 pos, Vector3 size, bool roarActive, Vector3 roarSize)
	{	
	
	
		// Waiting lists are sorted by start x, so the scan stops at the first prop more than 30
		// units ahead. i-- keeps the index on the element that RemoveAt shifted into place.
		for(int i= 0; i<waitingObjects.Count; i++) 
		{
			if(waitingObjects[i].GetStartPosition().x < (pos.x+ 30))
			{
				waitingObjects[i].SetActive(true);
				activeObjects.Add(waitingObjects[i]);
				waitingObjects.RemoveAt(i);
				i--;
			}
			else
			{
				break;
			}
		}
		
		
		
		for(int i= 0; i<waitingObjectsBg.Count; i++) 
		{
			if(waitingObjectsBg[i].GetStartPosition().x < (pos.x+ 30))
			{
				waitingObjectsBg[i].SetActive(true);
				activeObjectsBg.Add(waitingObjectsBg[i]);
				waitingObjectsBg.RemoveAt(i);
				i--;
			}
			else
			{
				break;
			}
		}
		
		
		
		if(roarActive)
		{
			size = roarSize;
			for(int i= 0; i<activeObjectsBg.Count; i++) 
			{	
		
			
			Vector3 colliderSize = activeObjectsBg[i].GetColliderSize();
			
			Vector3 objectPos = activeObjectsBg[i].GetStartPosition();
			
			
			// Passes when the prop's left or right edge lies strictly inside pos.x ± size.x, with
			// the collider size used as a half-extent. The y test works the same way.
			if(
			((objectPos.x - colliderSize.x < (pos.x + size.x	)) && ( objectPos.x - colliderSize.x > (pos.x - size.x	)))
			||((objectPos.x + colliderSize.x > (pos.x - size.x	)) && ( objectPos.x + colliderSize.x < (pos.x + size.x	)))
			)
			{
				if(
				(( objectPos.y - colliderSize.y < (pos.y +  size.y	)) && ( objectPos.y - colliderSize.y > (pos.y -size.y	)))
				||((objectPos.y + colliderSize.y > (pos.y - size.y	)) && ( objectPos.y + colliderSize.y < (pos.y +size.y	 )))
				)
				{
					
					activeObjectsBg[i].CustomCollusion();	
				}
			}
			else if
			(
				(objectPos.x + colliderSize.x < (pos.x - 15) ))
			{
			
				// Only props that fail the x overlap test are retired, and only once their right
				// edge is more than 15 units behind pos.x. Foreground props use 30.
				activeObjectsBg[i].Destroy();
				activeObjectsBg.RemoveAt(i);
				i--;
				
			}
				
			}
		}
		
		
		for(int i= 0; i<activeObjects.Count; i++) 
		{	
		
			
			Vector3 colliderSize = activeObjects[i].GetColliderSize();
			
			Vector3 objectPos = activeObjects[i].GetStartPosition();
			
			
			if(
			((objectPos.x - colliderSize.x < (pos.x + size.x	)) && ( objectPos.x - colliderSize.x > (pos.x - size.x	)))
			||((objectPos.x + colliderSize.x > (pos.x - size.x	)) && ( objectPos.x + colliderSize.x < (pos.x + size.x	)))
			)
			{
				// The third clause also accepts a prop whose vertical extent overlaps the box at
				// all, such as one taller than the box.
				if(
				(( objectPos.y - colliderSize.y < (pos.y +  size.y	)) && ( objectPos.y - colliderSize.y > (pos.y -size.y	)))
				||((objectPos.y + colliderSize.y > (pos.y - size.y	)) && ( objectPos.y + colliderSize.y < (pos.y +size.y	 )))
				||((objectPos.y + colliderSize.y > (pos.y - size.y	)) && ( objectPos.y - colliderSize.y <(pos.y +size.y	 )))
				)
				{
					
					activeObjects[i].CustomCollusion();	
					
				}
			}
			else if(
			(objectPos.x + colliderSize.x < (pos.x - 30) ))
			{
			
				activeObjects[i].Destroy();
				activeObjects.RemoveAt(i);
				i--;
				
			}
				
		}
		
		

		if(sfxEnabled)
		{
			CheckAudios(pos);
		}
	}

	public void AudioPause()
	{
		foreach(var audio in activeAudios)
		{
			if(audio != null)
			{
				audio.Stop();
			}
		}
	}

	public void AudioPlay()
	{
		foreach(var audio in activeAudios)
		{
			if(audio != null)
			{
				audio.Play();
			}
		}
	}

	void CheckAudios(Vector3 pos)
	{
		// Works like the prop scan, but compares the live transform position instead of a stored
		// start position.
		for(int i= 0; i<waitingAudios.Count; i++) 
		{
			if(waitingAudios[i].thisTransform.position.x < (pos.x+ 30))
			{
				waitingAudios[i].Play();
				activeAudios.Add(waitingAudios[i]);
				waitingAudios.RemoveAt(i);
				i--;
			}
			else
			{
				break;
			}
			
		}
		// Retires entries from the front only. Entries more than 30 units behind are stopped and
		// destroyed, and null entries are dropped. The first live entry still in range ends the
		// loop, which relies on the x order.
		for(int i= 0; i<activeAudios.Count; i++) 
		{
			if(activeAudios[i] != null)
			{
				if(activeAudios[i].thisTransform.position.x < (pos.x - 30))
				{
					activeAudios[i].Stop();
					activeAudios[i].Destroy();
					activeAudios.RemoveAt(i);
					i--;
					continue;
				}
			}
			
			if(activeAudios[i] == null)
			{
				activeAudios.RemoveAt(i);
				i--;
				
			}
			else
			{
				break;
			}
			
			
		}
	}

	/// <summary>
	/// Exchange sort by start x ascending, in place, with O(n²) comparisons. An empty or
	/// single-element array is left as it is.
	/// </summary>
	public void SortArray(ref PropScript[] points)
	{
		PropScript help;
		for (int i= 0; i < points.Length-1; i++) 
		{
		    for (int j= i+1; j < points.Length; j++) 
		    {
		    	if (points[j].GetStartPosition().x < points[i].GetStartPosition().x)
		    	{
					help = points[j];
					points[j] = points[i];
					points[i] = help;
			}
		    }
		}
	}
	/// <summary>
	/// Same exchange sort, keyed on the current transform x of each sound.
	/// </summary>
	public void SortAudioArray(ref AudioScript[] points)
	{
		AudioScript help;
		for (int i= 0; i < points.Length-1; i++) 
		{
		    for (int j= i+1; j < points.Length; j++) 
		    {
		    	if (points[j].thisTransform.position.x < points[i].thisTransform.position.x)
		    	{
					help = points[j];
					points[j] = points[i];
					points[i] = help;
			}
		    }
		}
	}
}
