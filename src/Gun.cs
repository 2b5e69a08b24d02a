/*
 * Keeps ammo and zoom state; Shoot takes a round only while AmmoIn is positive.
 */
using UnityEngine;

public class Gun : MonoBehaviour {

	public int AmmoIn;
	public int Clip;
	public bool isZoomed;
	public int zoomLevel;

	public void Zoom ()
	{
		isZoomed = !isZoomed;
	}

	public void ZoomAdjust (int level)
	{
		zoomLevel = level;
	}

	public void Shoot ()
	{
		if (AmmoIn > 0) {
			AmmoIn--;
		}
	}
}
