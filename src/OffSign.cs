/*
 * Shows Signs while PriceManager reports an off. It checks again every 30 seconds, or sooner when
 * the current off ends within 30 seconds.
 */
using Skill.Framework;
using Skill.ServerControl;
using UnityEngine;

public class OffSign : MonoBehaviour
{
    public GameObject[] Signs;

    private TimeWatch _TW;

    private void Start()
    {
        Utility.Activate(Signs, false);
        _TW.Begin(0.1f);
    }

    private void Update()
    {
        if (_TW.IsEnabledAndOver)
        {
            var timeUntilOffEnds = PriceManager.TimeUntilEndOfCurrentOff;
            // For example, 12 seconds left means a check after 12 seconds, while 0.4 seconds left
            // waits the 1-second minimum.
            if (timeUntilOffEnds > 0 && timeUntilOffEnds < 30)
                _TW.Begin(Mathf.Max(1, timeUntilOffEnds));
            else
                _TW.Begin(30);

            Utility.Activate(Signs, PriceManager.HasOff());
        }
    }
}
