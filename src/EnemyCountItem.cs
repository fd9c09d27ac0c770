/*
 * Holds the icon image and count text for one enemy tally cell.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyCountItem : MonoBehaviour
{
    public Image Icon;
    public Text Count;
}
