/*
 * A shared singleton that stops a sound index from starting again until RemoveSFX clears its slot.
 */
using UnityEngine;

public class DangerSoundManager
{
    private float[] timing = new float[8];
    public DangerSoundManager()
    {
        // Any new instance replaces the one that Instance returns.
        _instance = this;
        for (int i = 0; i < timing.Length; i++)
        {
            timing[i] = -1f;
        }
    }

    private static DangerSoundManager _instance = null;
    public static DangerSoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DangerSoundManager();
            }
            return _instance;
        }
    }
    public int TrackPlaySFX(int index, float length)
    {
        // Index 1 checks slot 2: if it is free, the length is stored and 0 is returned; otherwise
        // -1 is returned.
        if (timing[index * 2] <= 0f)
        {
            timing[index * 2] = length;
            return 0;
        }
        return -1;

    }
    public void RemoveSFX(int index, int offset)
    {
        // The index stays in range only while index*2+offset is below 8.
        timing[index * 2 + offset] = -1f;
    }
}
