using UnityEngine;

public class HelicopterBlades : MonoBehaviour {

	public float x;
	public float y;
	public float z;
	public bool allowRotate;

	// Use this for initialization
	void Start () 
	{
		// The blades spin only in stage 3 of the final mission. isStatic is cleared first.
		if (PlayerPrefs.GetInt ("CurrentLvl11") == 3) 
		{
			allowRotate = true;
			gameObject.isStatic = false;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (allowRotate) 
		{
			gameObject.transform.Rotate (x * Time.deltaTime, y * Time.deltaTime, z * Time.deltaTime);
		}
	}
}
