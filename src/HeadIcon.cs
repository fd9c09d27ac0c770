/*
 * Sets its Image to the portrait of the profile's selected character, loaded from Resources under
 * Icons each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeadIcon : MonoBehaviour
{
    private Image _Icon;

    private void Awake()
    {
        _Icon = GetComponent<Image>();
    }


    private void OnEnable()
    {
        // A character value with no matching case leaves the previous sprite in place.
        switch(SaveGame.MyInstance.Profile.SelectedCharacter)
        {
            case Characters.Mario:
                _Icon.sprite = Resources.Load<Sprite>("Icons/Mario");
                break;
            case Characters.Toad:
                _Icon.sprite = Resources.Load<Sprite>("Icons/Toad");
                break;
            case Characters.Luigi:
                _Icon.sprite = Resources.Load<Sprite>("Icons/Luigi");
                break;
            case Characters.Princess:
                _Icon.sprite = Resources.Load<Sprite>("Icons/Princess");
                break;
        }
    }
}
