using UnityEngine;

public class ChapterDone : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	// Update is called once per frame
	void Update () {
	}
	public void OnTriggerEnter (Collider other){
		if(other.gameObject.name == "ZillaControl")
		{
			ZillaController zilla = (ZillaController)GameObject.Find("ZillaControl").GetComponent(typeof(ZillaController));
			zilla.ChapterDone();
		}
	}
}
