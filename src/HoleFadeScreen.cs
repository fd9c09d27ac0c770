using Skill.Framework;
using UnityEngine;

/// <summary>
/// صفحه سیاه که یک سوراخ در آن میاد و دوباره می رود
/// </summary>
[RequireComponent(typeof(Fading))]
public class HoleFadeScreen : DynamicBehaviour
{
    /// <summary>
    /// سوراخ عادی
    /// </summary>
    public Texture2D Normal;
    /// <summary>
    /// سوراخ مرگ
    /// </summary>
    public Texture2D Dead;
    /// <summary>
    /// تصویر صفحه سیاه
    /// </summary>
    public Texture2D Black;
    /// <summary>
    /// عمق ترسیم در جی یو آی
    /// </summary>
    public int Depth = 1;

    /// <summary>
    /// کامپوننت فیدینگ
    /// </summary>
    private Fading _Fading;
    /// <summary>
    /// مستطیل سوراخ
    /// </summary>
    private Rect _Rect;
    /// <summary>
    /// ماکزیمم وضعیت مختصات برای پشتیبانی از همه اندازه های مانیتور
    /// </summary>
    private float _Max;
    /// <summary>
    /// سوراخ جاری که ممکن است تغییر بکند(حالت مرگ نداریم)
    /// </summary>
    private Texture2D _Hole;
    /// <summary>
    /// باید صفحه سیاه کشیده شود
    /// </summary>
    private bool _DrawBlack;
    /// <summary>
    /// موقعیت سوراخ در مختصات صفحه
    /// </summary>
    private Vector3 _HoleScreenPosition;

    /// <summary>
    /// نمونه کار
    /// </summary>
    public static HoleFadeScreen Instance { get; private set; }
    /// <summary>
    /// کامپوننت فیدینگ
    /// </summary>
    public Fading Fading { get { return _Fading; } }

    #region Unit methods

    /// <summary>
    /// Instance is assigned before base.Awake, so the static is already set while the base class
    /// initialises.
    /// </summary>
    protected override void Awake()
    {
        Instance = this;
        _Rect = new Rect();
        base.Awake();
    }

    protected override void GetReferences()
    {
        base.GetReferences();
        // Fading is required by the RequireComponent attribute, so this lookup is expected to find
        // it.
        _Fading = GetComponent<Fading>();
    }

    /// <summary>
    /// دریافت موقعیت قهرمان در مختصات صفحه
    /// </summary>
    /// <returns></returns>
    protected virtual Vector3 GetHoleScreenPosition()
    {
        // This picks the hole texture as a side effect, so every fade started after the player
        // dies uses the Dead texture.
        if (Player.Instance != null && Player.Instance.IsDead)
            _Hole = Dead;
        else
            _Hole = Normal;

        // While the player is alive and the result panel is hidden, the hole sits at the player's
        // head (position raised by Height). Otherwise it is centred on the screen. This needs
        // Camera.main.
        if (Player.Instance != null && !Player.Instance.IsDead && Hud.Instance != null && !Hud.Instance.ResultPanel.activeSelf)
            return Camera.main.WorldToScreenPoint(Player.Instance.transform.position + new Vector3(0, Player.Instance.Height, 0));
        else
            return Utility.ScreenRect.center;
    }

    /// <summary>
    /// برای پشتیبانی از سایزهای مختلف صفحه و موقعیت های مختلف نقشه اصلی
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    private Vector3 GetScreenPoint(Vector3 point)
    {
        // Clamps to the screen and flips y, because WorldToScreenPoint counts from the bottom-left
        // and GUI rectangles count from the top-left.
        point.x = Mathf.Clamp(point.x, 0, Screen.width);
        point.y = Mathf.Clamp(point.y, 0, Screen.height);
        point.y = Screen.height - point.y;

        // _Max takes the largest of the distances below, and Update scales the hole from it.
        _Max = 0;
        _Max = Mathf.Max(_Max, point.x);
        _Max = Mathf.Max(_Max, Screen.width - point.x);
        _Max = Mathf.Max(_Max, point.y);
        _Max = Mathf.Max(_Max, Screen.height - point.y);

        return point;
    }

    protected override void Update()
    {
        // While paused the hole rectangle is frozen, but OnGUI keeps drawing it.
        if (Global.IsGamePaused)
            return;

        if (_Fading.IsFadeIn || _Fading.IsFadeOut)
        {
            Vector3 point = GetScreenPoint(_HoleScreenPosition);
            // The hole's half-size grows as alpha falls. Alpha 1 gives 0 (fully black) and alpha 0
            // gives 2 * _Max, so _Max 800 gives a hole 3200 pixels wide.
            float amount = (_Max * 2) * (1 - _Fading.Alpha);
            _Rect.x = point.x - amount;
            _Rect.y = point.y - amount;
            _Rect.width = amount * 2;
            _Rect.height = amount * 2;
        }

        base.Update();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// خالی کردن از میان
    /// </summary>
    public void FadeOut()
    {
        // The position is captured once per fade, so the hole does not follow the player while it
        // closes.
        _HoleScreenPosition = GetHoleScreenPosition();
        _Fading.FadeOut(true);
        // Keeps the screen black once the fade-out ends. While a fade runs, OnGUI re-derives this
        // flag every frame.
        _DrawBlack = true;
        enabled = true;
    }

    /// <summary>
    /// به میان آمدن
    /// </summary>
    public void FadeIn()
    {
        _HoleScreenPosition = GetHoleScreenPosition();
        _Fading.FadeIn(true);
        _DrawBlack = false;
        enabled = true;
    }

    /// <summary>
    /// پس از به میان آمدن سیاه بمان
    /// </summary>
    public void StayBlack()
    {
        // Forces full black after fading stops. OnGUI overwrites this only while a fade is in
        // progress.
        _DrawBlack = true;
    }

    /// <summary>
    /// پاک کردن صفحه بدون بررسی وضعیت قهرمان
    /// </summary>
    public void Clear()
    {
        _DrawBlack = false;
    }

    #endregion

    #region UI methods

    private void OnGUI()
    {
        // Orders this drawing against other OnGUI scripts; lower depth draws on top.
        GUI.depth = Depth;

        if (_Fading.IsFading && _Hole != null)
        {
            GUI.color = new Color(1, 1, 1, 1);
            // The hole texture fills _Rect, then four black strips cover the rest: above it, left
            // of it, below it and right of it.
            GUI.DrawTexture(_Rect, _Hole);

            Rect screenRect = new Rect(0, 0, Screen.width, _Rect.y);
            GUI.DrawTexture(screenRect, Black);

            screenRect.Set(0, _Rect.y, _Rect.x, Screen.height - _Rect.y);
            GUI.DrawTexture(screenRect, Black);

            screenRect.Set(_Rect.xMin, _Rect.yMax, Screen.width - _Rect.xMin, Screen.height - _Rect.yMax);
            GUI.DrawTexture(screenRect, Black);

            screenRect.Set(_Rect.xMax, _Rect.yMin, Screen.width - _Rect.xMax, _Rect.height);
            GUI.DrawTexture(screenRect, Black);

            // After a fade-out the screen stays black; after a fade-in it is left clear.
            _DrawBlack = _Fading.IsFadeOut;
        }
        else
            if (_DrawBlack)
            {
                GUI.color = new Color(1, 1, 1, 1);
                Rect screenRect = new Rect(0, 0, Screen.width, Screen.height);
                GUI.DrawTexture(screenRect, Black);
            }
    }

    #endregion
}
