using UnityEngine;
using System.Collections.Generic;

public class WatchedBy : MonoBehaviour {

	// The patrols watching this guard now. Enemy adds itself here and clears the list.
	public List<GameObject> watchedByPatrol = new List<GameObject> ();
	public bool allowWatchedBy;
}
