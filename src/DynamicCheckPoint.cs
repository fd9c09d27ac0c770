/*
 * At startup, copies the player's swimming state into the animator's Water flag, then fires Swing,
 * when both exist.
 */
using UnityEngine;

public class DynamicCheckPoint : MonoBehaviour
{
    void Start()
    {
        if (Player.Instance != null)
        {
            var anim = GetComponent<CheckPointAnimatorManager>();
            if (anim != null)
            {
                anim.Water.Value = Player.Instance.Swim;
                anim.Swing.Set();
            }
        }
    }
}
