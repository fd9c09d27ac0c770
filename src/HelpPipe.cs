/*
 * Shows a help text after the player touches one of the given colliders ClickCount times. Start
 * builds a grid frame that centres one label and sets the fading alpha to 0, so OnGUI draws
 * nothing at first. Update counts touches that hit a collider while the timer is idle. When the
 * count reaches ClickCount, it starts a ViewTime timer and a fade, and when the timer ends it
 * fades the text back. OnGUI draws the frame only while the alpha is above 0, tinting it with that
 * alpha.
 */
using Skill.Framework;
using Skill.Framework.GUI;
using System;
using System.Text;
using UnityEngine;

[RequireComponent(typeof(Fading))]
public class HelpPipe : MonoBehaviour
{
    public Collider[] Colliders;
    public int ClickCount = 3;
    public float ViewTime = 3f;
    public float FontScale=0.01f;
    public GUIStyle TextStyle;

    Fading _Fading;
    TimeWatch _TW;
    int _Count;
    Frame _Frame;
    Label _LblText;
    Ray _Ray;

    void Start()
    {
        _Fading = GetComponent<Fading>();
        _Count = 0;
        _Frame = new Frame("F");
        // Rows of 7:2:6 and columns of 1:3:1 put the label in a band from 7/15 to 9/15 of the
        // height, across the middle three fifths of the width.
        _Frame.Grid.RowDefinitions.Add(7, GridUnitType.Star);
        _Frame.Grid.RowDefinitions.Add(2, GridUnitType.Star);
        _Frame.Grid.RowDefinitions.Add(6, GridUnitType.Star);

        _Frame.Grid.ColumnDefinitions.Add(1, GridUnitType.Star);
        _Frame.Grid.ColumnDefinitions.Add(3, GridUnitType.Star);
        _Frame.Grid.ColumnDefinitions.Add(1, GridUnitType.Star);
        _LblText = new Label() { Row = 1, Column = 1, Style = TextStyle };
        _Frame.Controls.Add(_LblText);

        _LblText.Text = PersianText.Convert("hdkh n;li kdsjknT fhdn fvd j, g,gi");

        _Fading.Alpha = 0;
    }

    bool GetRay()
    {
        // Only a frame with exactly one touch counts; mouse input and multi-touch are ignored.
        if (Input.touchCount == 1)
        {
            _Ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
            return true;
        }
        return false;
    }
    void Update()
    {
        
        // Touches are not counted while the view timer runs.
        if(_TW.IsOver && GetRay())
        {
            RaycastHit hit;
            foreach (Collider col in Colliders)
            {
                if (col.Raycast(_Ray, out hit, 1000))
                {
                    // Every collider the ray hits adds one, and a touch held across frames adds
                    // one for each frame.
                    if (++_Count >= ClickCount)
                    {
                        _TW.Begin(ViewTime, false);
                        _Fading.FadeOut(false);
                        _Count = 0;
                    }
                }
            }
        }
        // When the view timer finishes, it is stopped and the fade is reversed, so a new sequence
        // of touches can start.
        if(_TW.IsEnabledAndOver)
        {
            _TW.End();
            _Fading.FadeIn();
        }
    }

    void OnGUI()
    {
        if (_Fading.Alpha > 0)
        {
            Color c = GUI.color;
            GUI.color = _Fading.ApplyAlpha(c);

            // The font size follows the mean screen side: 1920x1080 with FontScale 0.01 gives 3000
            // × 0.5 × 0.01 = 15.
            TextStyle.fontSize = Mathf.FloorToInt((Screen.width + Screen.height) * 0.5f * FontScale);
            _Frame.Position = new Rect(0, 0, Screen.width, Screen.height);
            _Frame.OnGUI();

            // Restores GUI.color so later OnGUI drawing is not tinted.
            GUI.color = c;
        }
    }
}
