/*
 * Holds the Gun that the host wires in when it builds a scene.
 */
using UnityEngine;

public class FPSInputController : MonoBehaviour {

	public Gun gunHanddle;
}
