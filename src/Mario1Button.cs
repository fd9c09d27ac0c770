/*
 * Colors a button's images and child texts to look locked or active, depending on the saved
 * profile.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mario1Button : MonoBehaviour
{
    public Color ImageColor;
    public Color TextColor;
    public Color ActiveImageColor;
    public Color ActiveTextColor;
    public Image[] ColorImages;
    public Image[] WhiteImages;

    void OnEnable()
    {
        Recheck();
    }

    public void Recheck()
    {
        // The locked colors apply only while RealCompleteCount is below 1 and BoughtMario1 is
        // false. Either one alone switches to the active colors.
        if (SaveGame.MyInstance.Profile.RealCompleteCount < 1 && !SaveGame.MyInstance.Profile.BoughtMario1)
        {
            foreach (var item in ColorImages)
                item.color = ImageColor;
            // In the locked case WhiteImages also get ImageColor, while in the active case they
            // are set to plain white.
            foreach (var item in WhiteImages)
                item.color = ImageColor;
            
            var texts = GetComponentsInChildren<Text>();
            foreach (var item in texts)
                item.color = TextColor;
        }
        else
        {
            foreach (var item in ColorImages)
                item.color = ActiveImageColor;
            foreach (var item in WhiteImages)
                item.color = Color.white;
            var texts = GetComponentsInChildren<Text>();
            foreach (var item in texts)
                item.color = ActiveTextColor;
        }
    }
}
