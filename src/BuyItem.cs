using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents an item in buy page that can buy something.
/// </summary>
public class BuyItem : MonoBehaviour
{
    /// <summary>
    /// Gets buy button.
    /// </summary>
    public Button BuyButton;

    /// <summary>
    /// Updates state of buy item.
    /// </summary>
    protected virtual void UpdateState()
    {
    }

    /// <summary>
    /// Updates buy button interactable state.
    /// </summary>
    protected void UpdateBuyButton(bool interactable)
    {
        // Also recolors DisableImage children, so the button looks disabled as well as refusing
        // clicks.
        BuyButton.interactable = interactable;
        var disableImages = BuyButton.GetComponentsInChildren<DisableImage>();

        if (disableImages != null)
        {
            foreach (var dImage in disableImages)
            {
                dImage.SetEnable(interactable);
            }
        }
    }

    /// <summary>
    /// Updates all buy item states.
    /// </summary>
    protected static void UpdateAllStates()
    {
        // Refreshes every active BuyItem in the scene. FindObjectsOfType skips inactive objects.
        var items = FindObjectsOfType<BuyItem>();

        if (items != null)
        {
            foreach (var item in items)
            {
                item.UpdateState();
            }
        }
    }
}
