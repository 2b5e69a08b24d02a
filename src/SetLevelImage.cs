/*
 * Shows the chosen level's sprite, records its number, saves an offset of it in PlayerPrefs and
 * plays clips on this object's AudioSource.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetLevelImage : MonoBehaviour {

    public Image levelsImage;

    public Sprite[] levelImage;

    // Use this for initialization
    void Start () {
        levelToLoad = 1;
    }

    // Update is called once per frame
    void Update () {

    }

    public int levelToLoad;

    public void SetImage(int i)
    {
        
        // i is 1-based: i = 1 shows levelImage[0].
        levelsImage.sprite = levelImage[i-1];

        levelToLoad = i;

        // Saves i minus 10, so i = 12 stores 2.
        PlayerPrefs.SetInt("CurrentLvl11", i - 10);
    }

    public void PlayAudio(AudioClip clip)
    {
        GetComponent<AudioSource>().clip = clip;

        GetComponent<AudioSource>().Play();
    }
}
