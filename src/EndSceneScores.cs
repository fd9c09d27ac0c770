/*
 * Runs the end-of-level results panel. On enable it works out the coins earned from the level
 * score, fills the score text, decides whether to offer a rewarded video that doubles the coins,
 * and lays out enemy kill counts in two rows of up to five. Continue either banks the coins and
 * loads the next level or the main menu, or, while _Commented is false and GetComment is set,
 * swaps to the GetComment object. The _Coins field carries the earned amount between OnEnable,
 * DoubleScore and Continue.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using Skill.Framework;
using Skill.Framework.UI;
using Skill.Framework.Audio;
using Skill.ServerControl;

public class EndSceneScores : MonoBehaviour
{
    [Serializable]
    public class EnemyIcon
    {
        public EnemyType Type;
        public Sprite Icon;

        public int Count { get; set; }
    }

    public GameObject EnemyPrefab;
    public Text LevelCoins;
    public Text ResultCoins;
    public GameObject DoubleCoinsButton;
    public Button ContinueButton;
    public Transform EnemyRow1;
    public Transform EnemyRow2;
    public Fading Fading;
    public GameObject GetComment;
    public EnemyIcon[] Icons;

    private int _Coins;
    private const string _Format = "{0}   =   {1} X";
    private bool _Commented;
    public DynamicSoundVolume Music;

    private void OnEnable()
    {
        // Decides whether the comment request is skipped. The Tutorial and any level with index 4
        // skip it. World 1 levels with index below 3 always ask. Other levels skip it with a 90%
        // chance, so roughly one in ten asks.
        _Commented = SaveGame.IsCommented;
        if (!_Commented)
        {
            string level = SceneManager.GetActiveScene().name;
            if (level == "Tutorial")
            {
                _Commented = true;
            }
            else
            {
                int world, index;
                SaveGame.GetLevelInfo(level, out world, out index);
                if (index == 4)
                    _Commented = true;
                else if (world == 1 && index < 3)
                    _Commented = false;
                else
                    _Commented = UnityEngine.Random.value < 0.9f;
            }
        }

        ScoreHud.Clear();
        Fading.FadeToOne(true);
        GameTimer.Instance.AddLeftToScoreNoFirework();
        // Coins are computed only when _Coins is zero, so a doubled value survives the panel being
        // re-enabled after the comment page. Integer division drops the remainder: a score of 2505
        // with 10 per coin gives 250.
        if (_Coins == 0)
            _Coins = SaveGame.LevelScore / GameDatabase.Instance.ScorePerCoin;
        LevelCoins.text = Format.Convert(SaveGame.LevelCoins);
        string levelScore = string.Format(Localization.GetText("LevelScoreFormat"), Format.Convert(SaveGame.LevelScore));
        ResultCoins.text = string.Format(_Format, levelScore, Format.Convert(_Coins));
        if (InterstitialManager.Instance != null)
        {
            // The doubling offer needs the feature flag, fewer than 300 coins and a 30% random
            // roll.
            if (InterstitialUI.IsDoubleScoreEnable && _Coins < 300 && UnityEngine.Random.value < 0.3f)
                DoubleCoinsButton.SetActive(true);
            else
                DoubleCoinsButton.SetActive(false);
        }
        else
        {
            DoubleCoinsButton.SetActive(false);
        }
        Utility.DestroyChildren(EnemyRow1);
        Utility.DestroyChildren(EnemyRow2);
        for (int i = 0; i < Icons.Length; i++)
        {
            Icons[i].Count = SaveGame.GetEnemyCount(Icons[i].Type);
        }
        // The comparer orders by Count descending, so the most-killed enemies come first and zero
        // counts sit at the end.
        Utility.QuickSort<EnemyIcon>(Icons, new EnemyIconComparer());
        // Row 1 takes sorted entries 0 to 4 and row 2 takes entries 5 to 9, each stopping at the
        // first zero count. Icons therefore needs enough entries for every index these loops
        // reach.
        for (int i = 0; i < 5; i++)
        {
            if (Icons[i].Count <= 0)
                break;
            CreateItem(i, Icons[i], EnemyRow1);
        }
        for (int i = 0; i < 5; i++)
        {
            if (Icons[i + 5].Count <= 0)
            {
                if (i == 0)
                    DisableRow2();
                break;
            }
            CreateItem(i, Icons[i + 5], EnemyRow2);
        }
    }

    private void DisableRow2()
    {
        RtlTransform[] list = GetComponentsInChildren<RtlTransform>();
        foreach (RtlTransform t in list)
            t.IsRightToLeft = true;
    }

    class EnemyIconComparer : System.Collections.Generic.IComparer<EnemyIcon>
    {
        public int Compare(EnemyIcon x, EnemyIcon y)
        {
            return y.Count.CompareTo(x.Count);
        }
    }

    private void CreateItem(int i, EnemyIcon icon, Transform parent)
    {
        GameObject itemObject = Instantiate(EnemyPrefab);
        EnemyCountItem item = itemObject.GetComponent<EnemyCountItem>();
        item.Icon.sprite = icon.Icon;
        item.Count.text = Format.Convert(icon.Count);
        item.transform.SetParent(parent, false);
        RectTransform rect = item.GetComponent<RectTransform>();
        // Each item fills one fifth of the row width. For i = 2 the anchors span 0.4 to 0.6, and
        // every cell after the first is shifted 4 units right by its left offset.
        rect.anchorMin = new Vector2(i / 5f, 0f);
        rect.anchorMax = new Vector2((i + 1f) / 5f, 1f);
        rect.offsetMin = new Vector2(Mathf.Min(i, 1) * 4, 0);
        rect.offsetMax = new Vector2(0, 0);
    }

    private EnemyIcon GetIcon(EnemyType type)
    {
        foreach (EnemyIcon icon in Icons)
        {
            if (icon.Type == type)
                return icon;
        }
        return null;
    }

    public void ShowVideo()
    {
        if (InterstitialManager.Instance != null)
        {
            InterstitialManager.Instance.Show(InterstitialUI.MyInstance.DoubleScoreZone, (result) =>
            {
                if (result)
                    DoubleScore();
            });
        }
    }

    /// <summary>
    /// This runs only from the video callback when it reports success. Hiding the button here
    /// removes the offer, so the doubling is not repeated from this panel.
    /// </summary>
    private void DoubleScore()
    {
        DoubleCoinsButton.SetActive(false);
        _Coins *= 2;
        string levelScore = string.Format(Localization.GetText("LevelScoreFormat"), Format.Convert(SaveGame.LevelScore));
        ResultCoins.text = string.Format(_Format, levelScore, Format.Convert(_Coins));
        UISounds.PlayDing();
    }

    public void Continue()
    {
        if (_Commented || GetComment == null)
        {
            if (Music != null)
            {
                Music.FadingEnable = true;
                Music.VolumeFactor = 0f;
            }
            ContinueButton.interactable = false;
            string level = SceneManager.GetActiveScene().name;
            // Coins earned in the Tutorial are shown but not added to the save.
            if (level != "Tutorial")
            {
                SaveGame.AddCoin(_Coins);
                SaveGame.SaveSize();
            }
            DoubleCoinsButton.SetActive(false);
            if (SaveGame.Lifes > 0)
                LevelLoader.MyInstance.LoadNextLevel();
            else
                LevelLoader.MyInstance.Load2("mainmenu");

            // _Coins is reset so that the next OnEnable recomputes the amount from the new level
            // score.
            _Coins = 0;
        }
        else
        {
            _Commented = true;
            gameObject.SetActive(false);
            GetComment.SetActive(true);
        }
    }
}
