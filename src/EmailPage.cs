/*
 * Shows the player's notifications as a scrollable list of EmailItem prefabs under Content. Each
 * Show destroys the previous items, builds one per notification from NotificationManager and marks
 * each one as read. Hide then asks the manager to save its list, so those read flags persist. A
 * fresh open, one that is not a return from the page stack, restarts the pop animation, fades
 * alpha in and plays a sound; a return instead sets alpha straight to 1.
 */
using Skill.Framework.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Skill.ServerControl;
using Skill.Framework;
using static Skill.ServerControl.NotificationData;

/// <summary>
/// Email Page
/// </summary>
public class EmailPage : BaseNotificationPage
{
    public ScrollRect ScrollView;

    /// <summary>
    /// Parent for notes
    /// </summary>
    public RectTransform Content;

    /// <summary>
    /// Prefab object that holds a note
    /// </summary>
    public GameObject ItemPrefab;

    private List<EmailItem> _Items;
    private HeartPoundingTransform _HeartPounding;
    private Lerp _AlphaTW;

    protected override void Awake()
    {
        base.Awake();
        _Items = new List<EmailItem>();
        _HeartPounding = GetComponent<HeartPoundingTransform>();
    }

    public override void Show(bool wasInStack)
    {
        base.Show(wasInStack);
        if (!wasInStack)
        {
            Pop();
            _AlphaTW.Begin(0f, 1f, 0.2f);
            UISounds.PlayShow();
        }
        else
        {
            Group.alpha = 1f;
            _HeartPounding.enabled = false;
        }
        // The list is rebuilt from scratch so that items from an earlier opening are not
        // duplicated.
        if (_Items.Count > 0)
        {
            foreach (EmailItem item in _Items)
                Destroy(item.gameObject);
            _Items.Clear();
        }
        if (NotificationManager.Instance != null)
        {
            Notification[] notes = NotificationManager.Instance.GetNotifications();
            if (notes != null)
            {
                foreach (Notification n in notes)
                {
                    CreateNote(n);
                    n.Read = true;
                }
                // A vertical normalized position of 1 is the top of a ScrollRect, so the list
                // opens at its first note; this is skipped when there are no notes.
                if (notes.Length > 0)
                    ScrollView.verticalNormalizedPosition = 1f;
            }
        }
    }

    public override void Hide(bool isInStack)
    {
        base.Hide(isInStack);
        if (NotificationManager.Instance != null)
            NotificationManager.Instance.SaveNotificationList();
        UISounds.PlayHide();
    }

    private void CreateNote(Notification n)
    {
        GameObject noteObject = Instantiate(ItemPrefab);

        EmailItem item = noteObject.GetComponent<EmailItem>();
        if (item != null)
        {
            item.Notification = n;
            if (!string.IsNullOrEmpty(n.ImageUrl))
                item.LoadTexture();
            item.transform.SetParent(Content);
            _Items.Add(item);
        }
    }

    private void Pop()
    {
        // Disabling and then re-enabling restarts the HeartPoundingTransform, even if it was
        // already running.
        _HeartPounding.enabled = false;
        _HeartPounding.enabled = true;
    }

    public override void Select(int notificationId)
    {

    }
}
