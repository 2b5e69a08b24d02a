using UnityEngine;

/// <summary>
/// Shows the pain texture in a colour whose alpha fades to 0, then switches the object off.
/// </summary>
public class PainFade : MonoBehaviour {

	public Texture2D texture;
	public Color color;
	float startAlpha;
	float fadeTime;
	float timeLeft;

	public void FadeIn (Color fadeColor, Texture2D fadeTexture, float time)
	{
		color = fadeColor;
		texture = fadeTexture;
		startAlpha = fadeColor.a;
		fadeTime = timeLeft = time;
	}

	void Update ()
	{
		if (timeLeft > 0) {
			timeLeft -= Time.deltaTime;
			color.a = timeLeft > 0 ? startAlpha * timeLeft / fadeTime : 0;
			if (timeLeft <= 0) {
				gameObject.SetActive (false);
			}
		}
	}
}
