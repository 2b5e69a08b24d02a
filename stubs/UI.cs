// Stand-in for Unity's UI components: the members that the game's scripts call.
using System;

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}

	public class Image : Component
	{
		public Sprite sprite;
		float fill = 1;

		public float fillAmount {
			get => fill;
			set => fill = Math.Clamp (value, 0, 1);
		}

		// Sets the alpha of the object's CanvasRenderer at once.
		public void CrossFadeAlpha (float alpha, float duration, bool ignoreTimeScale) => GetComponent<CanvasRenderer> ().SetAlpha (alpha);
	}

	public class Button : Component
	{
		public bool interactable;
	}

	public class Slider : Component
	{
		public float value;
	}
}
