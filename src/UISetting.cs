/*
 * Settings panel with two toggle pairs, one for sound effects and one for background music. Each
 * pair reads and writes its flag on the Sound singleton and shows only the button that flips the
 * current state.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// xLua hotfix attribute marking this class for Lua patching in stateless mode.
/// </summary>
[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class UISetting : MonoBehaviour
{
    public Button BtnEffectOn;
    public Button BtnEffectOff;
    public Button BtnBGOn;
    public Button BtnBGOff;

    /// <summary>
    /// In the setter, turning effects on hides BtnEffectOn and shows BtnEffectOff, so the visible
    /// button always switches to the opposite state; IsBGPlay pairs its buttons the same way.
    /// </summary>
    private bool IsEffectPlay
    {
        get { return Singleton<Sound>.Instance.IsEffectPlay; }
        set
        {
            Singleton<Sound>.Instance.IsEffectPlay = value;
            BtnEffectOn.gameObject.SetActive(!value);
            BtnEffectOff.gameObject.SetActive(value);
        }
    }

    private bool IsBGPlay
    {
        get { return Singleton<Sound>.Instance.IsBGPlay; }
        set
        {
            Singleton<Sound>.Instance.IsBGPlay = value;
            BtnBGOn.gameObject.SetActive(!value);
            BtnBGOff.gameObject.SetActive(value);
        }
    }

    private void Awake()
    {
        transform.Find("Content/BtnExit").GetComponent<Button>().onClick.AddListener(OnBtnExitClick);

        // These public fields are always overwritten here from child lookups under Content, so
        // inspector assignments are not kept.
        BtnEffectOn = transform.Find("Content/BtnEffectOn").GetComponent<Button>();
        BtnEffectOff = transform.Find("Content/BtnEffectOff").GetComponent<Button>();
        BtnBGOn = transform.Find("Content/BtnBGOn").GetComponent<Button>();
        BtnBGOff = transform.Find("Content/BtnBGOff").GetComponent<Button>();
        BtnEffectOn.onClick.AddListener(OnBtnEffectOnClick);
        BtnEffectOff.onClick.AddListener(OnBtnEffectOffClick);
        BtnBGOn.onClick.AddListener(OnBtnBGOnClick);
        BtnBGOff.onClick.AddListener(OnBtnBGOffClick);
    }

    private void Start()
    {
        // Writing the current values back through the setters only syncs button visibility with
        // Sound; the stored flags stay the same.
        IsEffectPlay = Singleton<Sound>.Instance.IsEffectPlay;
        IsBGPlay = Singleton<Sound>.Instance.IsBGPlay;
    }

    private void OnBtnExitClick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        Singleton<UIManager>.Instance.UnLoadUI("UISetting");
    }

    private void OnBtnEffectOnClick()
    {
        // The click sound is requested before the flag changes.
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        IsEffectPlay = true;
    }

    private void OnBtnEffectOffClick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        IsEffectPlay = false;
    }

    private void OnBtnBGOnClick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        IsBGPlay = true;
    }

    private void OnBtnBGOffClick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        IsBGPlay = false;
    }
}
