using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One character on the character select page. A click hands it to the page, which selects it if
/// it is unlocked or opens the store.
/// </summary>
public class SelectCharacterItem : MonoBehaviour
{
    /// <summary>
    /// While set, becoming selected plays no sound (the page's first refresh).
    /// </summary>
    public static bool DisableSound;

    public Characters Character;
    public Image Back;
    public Image Image;

    private bool _IsSelected;

    /// <summary>
    /// Becoming selected plays a ding unless DisableSound is set.
    /// </summary>
    public bool IsSelected
    {
        get { return _IsSelected; }
        set
        {
            if (value && !_IsSelected && !DisableSound)
                UISounds.PlayDing();
            _IsSelected = value;
        }
    }

    /// <summary>
    /// Click handler of the item's button.
    /// </summary>
    public void Select()
    {
        GetComponentInParent<CharacterSelectPage>().Select(this);
    }
}
