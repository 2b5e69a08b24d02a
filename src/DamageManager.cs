using UnityEngine;

// Required by Enemy; the scripts use none of its members.
public class DamageManager : MonoBehaviour {
}
