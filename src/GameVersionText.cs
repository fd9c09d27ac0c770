/*
 * Shows the app version from the Logger on Global as "V: 1." plus AppVersion, for example "V: 1.7"
 * for 7. The text refreshes each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;

public class GameVersionText : MonoBehaviour
{
    private Text _Text;
    private Skill.Framework.Logger _Logger;

    private void OnEnable()
    {
        if(_Text == null)
            _Text = GetComponent<Text>();
        if(_Logger == null)
            _Logger = Global.Instance.GetComponent<Skill.Framework.Logger>();
        if(_Logger != null)
            _Text.text = "V: 1." + _Logger.AppVersion;
    }
}
