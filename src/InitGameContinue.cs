/*
 * Shows Button in place of Loading once Delay seconds have passed since Start and Allow has been
 * called. Allow turns Loading on, and Update swaps the two objects.
 */
using Skill.Framework;
using UnityEngine;

public class InitGameContinue : MonoBehaviour
{
    public GameObject Loading;
    public GameObject Button;
    
    /// <summary>
    /// دیر شروع
    /// </summary>
    public float Delay = 3;

    /// <summary>
    /// زمان ساز دیر شروع
    /// </summary>
    private TimeWatch _DelayTW;
    /// <summary>
    /// اجازه دهید
    /// </summary>
    private bool _Allow;

    private void Start()
    {
        _DelayTW.Begin(Delay);
    }

    private void Update()
    {
        // Both conditions must hold, so calling Allow early still waits out the delay, and a
        // finished delay still waits for Allow.
        if (_DelayTW.IsEnabledAndOver && _Allow)
        {
            _DelayTW.End();
            _Allow = false;
            Button.SetActive(true);
            Loading.SetActive(false);
        }
    }

    public void Allow()
    {
        Loading.SetActive(true);
        _Allow = true;
    }
}
