/*
 * Activates Mario when the saved profile's selected character is the princess, and Peach
 * otherwise.
 */
using UnityEngine;

public class SelectEndCharacter : MonoBehaviour
{
    public GameObject Peach;
    public GameObject Mario;

    void Start()
    {
        Peach.SetActive(SaveGame.MyInstance.Profile.SelectedCharacter != Characters.Princess);
        Mario.SetActive(SaveGame.MyInstance.Profile.SelectedCharacter == Characters.Princess);
    }
}
