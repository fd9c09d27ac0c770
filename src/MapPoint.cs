/*
 * Styles one map marker in one of two ways: as a numbered world point colored by whether it is
 * reached, or as a castle image.
 */
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;

public class MapPoint : MonoBehaviour
{
    public Image BackColor;
    public Text Text;
    public Color ReachColor;
    public Color LockColor;

    public void SetData(int world, bool reached)
    {
        if (reached)
            BackColor.color = ReachColor;
        else
            BackColor.color = LockColor;

        Text.text = Format.Convert(world);
    }

    internal void SetAsCastle(Sprite castle)
    {
        Text.enabled = false;
        BackColor.sprite = castle;
        BackColor.color = Color.white;
        
// The castle image is stretched over its parent, and the parent's own image is hidden. The
// parent's anchors span the full width and run from 0.2 to 1.4 of its container's height, so it
// extends above it.
var rt = BackColor.GetComponent<RectTransform>();
rt.anchorMin = Vector2.zero;
rt.anchorMax = Vector2.one;

rt.parent.GetComponent<Image>().enabled = false;
rt.parent.GetComponent<RectTransform>().localScale = Vector3.one;
rt.parent.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.2f);
rt.parent.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1.4f);
    }
}
