/*
 * Puts PriceManager's off description in the Text, reading it again each time the object is
 * enabled.
 */
using Skill.Framework;
using Skill.ServerControl;
using UnityEngine;
using UnityEngine.UI;

public class OffDescription : MonoBehaviour
{
    Text _Text;
    
    void Awake()
    {
        _Text = GetComponent<Text>();
    }
    
    private void OnEnable()
    {
        _Text.text = PriceManager.GetOffDescription();
    }
}
