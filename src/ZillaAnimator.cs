/*
 * Plays sprite-sheet animation on quads by rewriting their four UVs so they frame one cell of a
 * texture grid, and coordinates these flipbooks with Unity Animation components for a character.
 * FrameAnimation counts down a per-frame timer and steps through a run of cells. ZillaAnimator
 * builds three body and three head FrameAnimations, each set sharing one mesh. Only the active
 * body animation is ticked each frame. SwitchAnim also swaps the walk and jump clips on the tail,
 * body, fin and head components, and Stop and Resume pause and restart them.
 */
using UnityEngine;

public class FrameAnimation
{
    Mesh mesh;

    private int from;
    private int to;
    private int framerate;

    private int currentFrame;
    private float nextFrameTime;

    private float tilingX;
    private float tilingY;
    private int framesPerRow;
    private Vector2[] newuv;

    private int row;
    private int column;


    /// <summary>
    /// Needs a mesh with at least four UVs. Indices 0 and 1 form the bottom edge of the cell and 2
    /// and 3 the top. Any further UVs keep the values copied in here.
    /// </summary>
    public static FrameAnimation CreateFrameAnimation(int from, int to, int framerate, Mesh mesh, float tilingX = 0.125f, float tilingY = 0.09375f, int framesPerRow = 8)
    {
        var anim = new FrameAnimation();
        anim.from = from;
        anim.to = to;
        anim.mesh = mesh;

        anim.framerate = framerate;
        // A framerate of zero gives an infinite period, so Update never advances.
        anim.nextFrameTime = 1f / framerate;
        anim.currentFrame = 0;

        anim.tilingX = tilingX;
        anim.tilingY = tilingY;
        anim.framesPerRow = framesPerRow;

        anim.newuv = anim.mesh.uv;

        return anim;
    }

    public void Update(float deltaTime)
    {
        nextFrameTime -= deltaTime;
        if (nextFrameTime < 0f)
        {
            // Adding the period instead of resetting keeps leftover time. At most one cell is
            // advanced per call.
            nextFrameTime += 1f / framerate;
            currentFrame++;
            // Cells from through to-1 are shown. For example, 0 and 12 cycle cells 0 to 11, and
            // when from equals to the reset keeps the single cell from.
            if (currentFrame >= to - from)
            {
                currentFrame = 0;
            }

            // Cell 49 with 16 per row and 0.0625 tiles gives row 3 and column 1: u from 0.0625 to
            // 0.125, v from 0.75 to 0.8125.
            row = (currentFrame + from) / framesPerRow;
            column = (currentFrame + from) % framesPerRow;

            newuv[2] = new Vector2(tilingX * column, 1 - tilingY * row);
            newuv[3] = new Vector2(tilingX * (column + 1), 1 - tilingY * row);

            newuv[0] = new Vector2(tilingX * column, 1 - tilingY * (row + 1));
            newuv[1] = new Vector2(tilingX * (column + 1), 1 - tilingY * (row + 1));

            // The array is assigned back so the mesh takes the new UVs.
            mesh.uv = newuv;
        }
    }

    /// <summary>
    /// Shows the first cell at once instead of waiting one period.
    /// </summary>
    public void Play()
    {
        nextFrameTime = 1f / framerate;
        currentFrame = 0;

        row = (currentFrame + from) / framesPerRow;
        column = (currentFrame + from) % framesPerRow;

        newuv[2] = new Vector2(tilingX * column, 1 - tilingY * row);
        newuv[3] = new Vector2(tilingX * (column + 1), 1 - tilingY * row);

        newuv[0] = new Vector2(tilingX * column, 1 - tilingY * (row + 1));
        newuv[1] = new Vector2(tilingX * (column + 1), 1 - tilingY * (row + 1));

        mesh.uv = newuv;
    }
}

public class ZillaAnimator : MonoBehaviour
{
    public MeshFilter bodyMesh;
    public MeshFilter headMesh;

    /// <summary>
    /// Index 0 is the looping body cycle, and 1 and 2 are single still cells.
    /// </summary>
    private FrameAnimation[] anim;
    private FrameAnimation[] headAnim;

    public Transform tailTransform;
    
    public Animation bodyAnim;
    public Animation tailAnim;
    public Animation finAnim;

    public Animation zillaHeadAnim;

    public AnimationState[] bodyAnimStates;

    private int activeAnim;
    private int activeHeadAnim;
    private bool pauseEnabled;

    private GameObject wings;


    // Use this for initialization
    void Start()
    {
        // Starting at -1 lets SwitchAnim(0) below pass its repeat check. It also lets Update skip
        // work until then.
        activeAnim = -1;
        activeHeadAnim = 0;

        anim = new FrameAnimation[3];

        anim[0] = FrameAnimation.CreateFrameAnimation(0, 12, 24, bodyMesh.mesh, 0.125f, 0.09375f, 8);
        anim[1] = FrameAnimation.CreateFrameAnimation(13, 13, 1, bodyMesh.mesh, 0.125f, 0.09375f, 8);
        anim[2] = FrameAnimation.CreateFrameAnimation(14, 14, 1, bodyMesh.mesh, 0.125f, 0.09375f, 8);

        headAnim = new FrameAnimation[3];

        // All head animations show one cell of a 16 by 16 grid on the same mesh, so playing one
        // replaces the others' UVs.
        headAnim[0] = FrameAnimation.CreateFrameAnimation(48, 48, 1, headMesh.mesh, 0.0625f, 0.0625f, 16);
        headAnim[1] = FrameAnimation.CreateFrameAnimation(49, 49, 1, headMesh.mesh, 0.0625f, 0.0625f, 16);
        headAnim[2] = FrameAnimation.CreateFrameAnimation(50, 50, 1, headMesh.mesh, 0.0625f, 0.0625f, 16);

        // Matches activeHeadAnim being 0, so SwitchHeadAnim(0) changes nothing.
        headAnim[0].Play();

        SwitchAnim(0);
    }

    // Update is called once per frame
    void Update()
    {
        if (activeAnim < 0)
            return;

        if (!pauseEnabled)
        {
            // Head cells are static, so only the body needs ticking.
            anim[activeAnim].Update(Time.deltaTime);
        }
    }

    public void SwitchAnim(int newAnim)
    {
        // Repeating the current state does not restart it.
        if (newAnim == activeAnim)
            return;

        activeAnim = newAnim;

        // Any state above 0 stops all four components and plays "Jump" on head and tail only.
        // State 0 rewinds and plays the default clips, and first resets the tail's default clip to
        // "Walk".
        if (activeAnim > 0)
        {
            finAnim.Stop();
            tailAnim.Stop();
            bodyAnim.Stop();
            zillaHeadAnim.Stop();

            zillaHeadAnim.Play("Jump");
            tailAnim.Play("Jump");
        }
        else
        { 
            bodyAnim.Rewind();
            bodyAnim.Play();
            tailAnim.Rewind();
            tailAnim.clip = tailAnim["Walk"].clip;
            tailAnim.Play();
            finAnim.Rewind();
            finAnim.Play();
            zillaHeadAnim.Rewind();
            zillaHeadAnim.Play();
        }
        
        // Unlike SwitchHeadAnim, the index is used as given, so it must be 0, 1 or 2.
        anim[activeAnim].Play();
    }

    public void SwitchHeadAnim(int newAnim)
    {
        // Repeats and out-of-range indices are ignored.
        if ((activeHeadAnim == newAnim) || (newAnim < 0) || (newAnim >= headAnim.Length))
            return;

        activeHeadAnim = newAnim;

        headAnim[activeHeadAnim].Play();
    }

    public int GetActiveAnim()
    {
        return activeAnim;
    }
    public void Stop()
    {
        // Freezes sprite stepping and three components, but the head component keeps playing.
        pauseEnabled = true;
        finAnim.Stop();
        tailAnim.Stop();
        bodyAnim.Stop();
    }

    public void Resume()
    {
        pauseEnabled = false;
        
        // Play without a name starts each default clip, so after a jump this also starts body and
        // fin, which SwitchAnim had stopped.
        finAnim.Play();
        tailAnim.Play();
        bodyAnim.Play();
    }
}
