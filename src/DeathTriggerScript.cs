using UnityEngine;

public class DeathTriggerScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void OnTriggerEnter(Collider other){
		HandleTrigger(other);
	}
	
	public void OnTriggerStay(Collider other){
		HandleTrigger(other);
	}
	
	public void HandleTrigger(Collider other)
	{
	}
	
	public void Awake()
	{
		useGUILayout = false;
	}
}
