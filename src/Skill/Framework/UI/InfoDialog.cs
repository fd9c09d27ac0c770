/*
 * Queues info messages posted through the static Show calls and presents them one at a time. Each
 * message goes to the small, medium or large Dialog, chosen by its size. The queue is a static
 * list and only one instance is kept, because later instances destroy their game object in Awake.
 * Update waits out a start-up delay, then shows the first queued entry whose own delay has passed.
 * A flag blocks further entries until a hooked dialog raises Closed.
 */
namespace Skill.Framework.UI
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    public class InfoDialog : MonoBehaviour
    {
        public static void Show(string title, string message, DialogSize size, float delay = 0f)
        {
            Show(title, message, null, size,delay);
        }

        public static void Show(string title, string message, Sprite icon, DialogSize size, float delay = 0f)
        {
            InfoDialogInfo info = new InfoDialogInfo();
            info.Title = title;
            info.Message = message;
            info.Icon = icon;
            info.Size = size;
            info.DelayTW.Begin(delay, true);
            // Entries are queued even when no InfoDialog exists yet, and they wait in the static
            // list until an instance picks them up.
            _Dialogs.Add(info);
        }

        public enum DialogSize
        {
            Small,
            Medium,
            Large,
        }

        private class InfoDialogInfo
        {
            public string Title;
            public string Message;
            public Sprite Icon;
            public DialogSize Size;
            public TimeWatch DelayTW;
        }

        public Dialog SmallDialog;
        public Dialog MediumDialog;
        public Dialog LargeDialog;

        private static InfoDialog _Instance;
        /// <summary>
        /// Static, so queued messages are shared with whatever instance exists and outlive any
        /// single one.
        /// </summary>
        private static List<InfoDialogInfo> _Dialogs = new List<InfoDialogInfo>();

        private bool _IsShowing;
        private TimeWatch _StartUpDelayTW;
        public float StartUpDelay = 1f;

        protected virtual void Awake()
        {
            // A second instance removes itself. Its OnDestroy then leaves _Instance pointing at
            // the first.
            if (_Instance != null)
            {
                Destroy(gameObject);
                Debug.LogWarning("Multiple insance of InfoDialogManager found in scene");
            }
            else
            {
                _Instance = this;
                _IsShowing = false;

                if (SmallDialog != null)
                {
                    SmallDialog.Closed += Dialog_Closed;
                }

                // Skips a dialog already hooked above, so a dialog assigned to several sizes gets
                // the handler once. OnDestroy uses the same checks to unhook.
                if (MediumDialog != null && MediumDialog != SmallDialog)
                {
                    MediumDialog.Closed += Dialog_Closed;
                }
                if (LargeDialog != null && LargeDialog != SmallDialog && LargeDialog != MediumDialog)
                {
                    LargeDialog.Closed += Dialog_Closed;
                }
            }
        }

        protected virtual void OnDestroy()
        {
            if (_Instance == this)
            {
                _Instance = null;
            }

            if (SmallDialog != null)
            {
                SmallDialog.Closed -= Dialog_Closed;
            }

            if (MediumDialog != null && MediumDialog != SmallDialog)
            {
                MediumDialog.Closed -= Dialog_Closed;
            }
            if (LargeDialog != null && LargeDialog != SmallDialog && LargeDialog != MediumDialog)
            {
                LargeDialog.Closed -= Dialog_Closed;
            }
        }

        private void Dialog_Closed(object sender, EventArgs e)
        {
            _IsShowing = false;
        }

        protected virtual void Start()
        {
            _StartUpDelayTW.Begin(StartUpDelay);
        }

        protected virtual void Update()
        {
            // Nothing new is shown until the start-up delay has passed and no dialog is open.
            if (_IsShowing == false && _StartUpDelayTW.IsOver && _Dialogs.Count > 0)
            {
                // Entries are checked in insertion order and at most one is handled per frame. The
                // break after RemoveAt also stops the removal from shifting the loop index.
                // Example: if A has delay 5 and B delay 0, B is shown first.
                for (int i = 0; i < _Dialogs.Count; i++)
                {
                    if (_Dialogs[i].DelayTW.IsOver)
                    {
                        InfoDialogInfo info = _Dialogs[i];
                        _Dialogs.RemoveAt(i);
                        
                        Dialog dialog = null;
                        switch (info.Size)
                        {
                            case DialogSize.Small:
                                dialog = SmallDialog;
                                break;
                            case DialogSize.Medium:
                                dialog = MediumDialog;
                                break;
                            case DialogSize.Large:
                                dialog = LargeDialog;
                                break;
                            default:
                                dialog = null;
                                break;
                        }

                        // If the chosen dialog is missing or has no Menu, the entry is still
                        // removed and dropped. _IsShowing stays false, so the next entry can be
                        // tried on a later frame.
                        if (dialog != null && dialog.Menu != null)
                        {
                            _IsShowing = true;
                            dialog.ShowDialog(info.Title, info.Message, info.Icon);
                        }
                        break;
                    }
                }
            }
        }
    }
}
