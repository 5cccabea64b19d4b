/*
 * Fills the TextMesh on the same object with the translation for m_LocaIdent. It does this in
 * Awake, again in Start, and whenever ReloadLoca is called.
 */
using UnityEngine;

public class LocalizedTextMeshScript : MonoBehaviour
{

    public string m_LocaIdent;

	// Use this for initialization
	public void Start ()
    {
        TextMesh mesh = (TextMesh)transform.GetComponent(typeof(TextMesh));

        if (mesh != null)
        {
            // Passes the identifier as both the key and the second argument.
            mesh.text = CH_LocaHelper.Tr(m_LocaIdent, m_LocaIdent);

        }
        else
        {
            Debug.LogWarning("no textmesh found on: " + gameObject.name);
        }        
	}

    public void Awake()
    {
        TextMesh mesh = (TextMesh)transform.GetComponent(typeof(TextMesh));

        if (mesh != null)
        {
            mesh.text = CH_LocaHelper.Tr(m_LocaIdent, m_LocaIdent);

        }
        else
        {
            Debug.LogWarning("no textmesh found on: " + gameObject.name);
        }      
    }

    /// <summary>
    /// Refreshes the text on demand and, unlike Awake and Start, stays silent when there is no
    /// TextMesh.
    /// </summary>
    internal void ReloadLoca()
    {
        TextMesh mesh = (TextMesh)transform.GetComponent(typeof(TextMesh));

        if (mesh != null)
        {
            mesh.text = CH_LocaHelper.Tr(m_LocaIdent, m_LocaIdent);
        } 
    }	
}
