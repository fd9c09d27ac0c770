/*
 * Character selection popup that colours each child item by selection and unlock state. Select
 * switches to a character only if it is unlocked, and otherwise opens the store. Continue and
 * ContinueWithTutorial play the selected character's voice and load the continue level, or branch
 * to input selection or the tutorial first.
 */
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;
using Skill;

public class CharacterSelectPage : PopupPage
{
    public Color ItemColor;
    public Color SelectedItemColor;
    public AudioClip[] CharSounds;
    public GameObject SelectInput;

    private SelectCharacterItem[] _Items;

    public override void Show(bool wasInStack)
    {
        SelectInput.SetActive(false);
        base.Show(wasInStack);

        // Items are collected once, on the first Show; items added to the hierarchy later are not
        // picked up.
        if (_Items == null)
            _Items = GetComponentsInChildren<SelectCharacterItem>();

        // A locked saved selection falls back to Mario, so refreshing never highlights a locked
        // character.
        if (!SaveGame.IsCharacterUnlocked(SaveGame.MyInstance.Profile.SelectedCharacter))
        {
            SaveGame.MyInstance.Profile.SelectedCharacter = Characters.Mario;
        }

        // The static DisableSound flag is on only for the duration of this refresh and switched
        // back off afterwards.
        SelectCharacterItem.DisableSound = true;
        UpdateItemStates();
        SelectCharacterItem.DisableSound = false;
    }

    public void Select(SelectCharacterItem character)
    {
        if (SaveGame.IsCharacterUnlocked(character.Character))
        {
            SaveGame.MyInstance.Profile.SelectedCharacter = character.Character;
            UpdateItemStates();
        }
        else
        {
            // The store is pushed only when it is not already in the menu stack, so repeated taps
            // don't stack copies.
            if (!Menu.IsInStack(SharedMenu.Instance.Store))
                Menu.ShowPage(SharedMenu.Instance.Store);
        }
    }

    private void UpdateItemStates()
    {
        foreach (var _item in _Items)
        {
            if (_item.Character == SaveGame.MyInstance.Profile.SelectedCharacter)
            {
                _item.IsSelected = true;
                _item.Back.color = SelectedItemColor;
                _item.Image.color = Color.white;
            }
            else
            {
                _item.IsSelected = false;
                _item.Back.color = ItemColor;

                // The colour is copied so only its alpha changes: 1 for unlocked characters, 0.3
                // for locked ones.
                var color = _item.Image.color;

                if (SaveGame.IsCharacterUnlocked(_item.Character))
                {
                    color.a = 1f;
                }
                else
                {
                    color.a = 0.3f;
                }

                _item.Image.color = color;
            }
        }
    }

    public void Continue()
    {
        // Gamepad players starting SuperMario1 at "world1-1" get SelectInput activated instead,
        // and loading stops here.
        if (GlobalSettings.MyInstance.Controller == ControllerType.GamePad && SaveGame.MyInstance.Profile.World == WorldVersion.SuperMario1 && SaveGame.ContinueLevel == "world1-1")
        {
            SelectInput.SetActive(true);
            return;
        }

        // CharSounds is indexed by the Characters value as an integer, so its order must follow
        // that enum.
        Global.Instance.PlayOneShot(GetComponent<AudioSource>(), CharSounds[(int)SaveGame.MyInstance.Profile.SelectedCharacter], Skill.Framework.Audio.SoundCategory.Voice);
        LevelLoader.MyInstance.Loading2(SaveGame.ContinueLevel);
    }

    public void ContinueWithTutorial()
    {
        // The tutorial runs only once and only with the Modern1 controller; it is marked as seen
        // before it loads.
        if (!SaveGame.IsTutorialSeen() && GlobalSettings.MyInstance.Controller == ControllerType.Modern1)
        {
            SaveGame.SeeTutorial();
            LevelLoader.MyInstance.Load("Tutorial");
        }
        else
        {
            Global.Instance.PlayOneShot(GetComponent<AudioSource>(), CharSounds[(int)SaveGame.MyInstance.Profile.SelectedCharacter], Skill.Framework.Audio.SoundCategory.Voice);
            LevelLoader.MyInstance.Loading2(SaveGame.ContinueLevel);
        }
    }
}
