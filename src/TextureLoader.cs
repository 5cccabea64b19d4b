/*
 * Picks a texture quality tier once at startup from system memory and screen width, then loads
 * matching textures from Resources into every child renderer's shared material. The tier is stored
 * in a static property so other code can read it. Texture names come from each renderer's
 * GameObject name, with known suffixes removed and some variants merged. Each renderer whose
 * texture loads is then deactivated together with its children.
 */
using UnityEngine;
public class TextureLoader : MonoBehaviour
{    
    public Material[] mats;	
	public string[] str;
    public static TextureQuality SelectedTextureQuality { get; private set; }
	// Use this for initialization
	void Start()
    {
        // The tier must be set first, because LoadTextures builds its Resources folder from it.
        InitTextureQuality();
        DontDestroyOnLoad(gameObject);
		LoadTextures();
	}
    private void InitTextureQuality()
    {
        SelectedTextureQuality = GetTextureFolderForAndroid();
    }
    private void LoadTextures()
    {
        // The enum name in lowercase is the folder, so with High a child named "Tree_Bg" loads
        // "high/Tree".
        string resourcesPath = SelectedTextureQuality.ToString().ToLower();

        UnityEngine.Object[] objectList = GetComponentsInChildren(typeof(Renderer));
        foreach (UnityEngine.Object obj in objectList)
        {
            if (obj == null)
                continue;

            string name = ((Renderer)obj).gameObject.name;

            // Layer and blend suffixes are stripped so that variants share one texture, for
            // example "Rock_Fg" and "Rock_Opaque" both become "Rock".
            name = name.Replace("_Bg", string.Empty);
            name = name.Replace("_Fg", string.Empty);
            name = name.Replace("_Opaque", string.Empty);
            name = name.Replace("_Transparent", string.Empty);

            // Contains folds every numbered splinter or smoke variant onto its 01 texture.
            if (name.Contains("FX_Props_WoodSplinter"))
                name = "FX_Props_WoodSplinter01";
            else if (name.Contains("FX_Props_Smoke"))
                name = "FX_Props_Smoke01";
            else if (name == "FX_Props_Foliage05")
                name = "FX_Props_Foliage02";

            // These two names keep their current texture but still reach the deactivation below.
            if (name != "Gui_Sky" && name != "Gui_Black")
            {
                if (((Renderer)obj).sharedMaterial == null)
                    continue;

                ((Renderer)obj).sharedMaterial.mainTexture = Resources.Load(resourcesPath + "/" + name) as Texture;

                // A missing or non-texture resource leaves mainTexture null, and the object then
                // stays active.
                if (((Renderer)obj).sharedMaterial.mainTexture == null)
                {
                    Debug.LogError("texture " + name + "  not found");
                    continue;
                }
            }

            ((Renderer)obj).gameObject.SetActiveRecursively(false);
        }

    }
    private static TextureQuality GetTextureFolderForAndroid()
    {
        Debug.Log("System Memory Size: " + SystemInfo.systemMemorySize + " screen width: " + Screen.width);
        // Both limits are strict. For example, 512 MB at 800 px gives High, while 512 MB at
        // exactly 480 px gives Low.
        if (SystemInfo.systemMemorySize > 350 && Screen.width > 480)
        {            
            Debug.Log("take high quality textures");
            return TextureQuality.High;
        }
        Debug.Log("take low quality textures");
        return TextureQuality.Low;       
    }
}
