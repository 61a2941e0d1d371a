/*
 * Button handlers for the level-complete panel: Next and Restart both clear the running game
 * through GameManager, then either refresh level selection or reload and restart the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINext : MonoBehaviour
{
    private void Awake()
    {
        transform.Find("BtnNext").GetComponent<Button>().onClick.AddListener(OnBtnNextClick);
        transform.Find("BtnRestart").GetComponent<Button>().onClick.AddListener(OnBtnRestartClick);
        transform.Find("BtnShare").GetComponent<Button>().onClick.AddListener(OnBtnShareClick);
    }

    private void OnBtnNextClick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        Debug.Log(" OnBtnNextClick");
        Singleton<GameManager>.Instance.ClearGameHandle();
        // UISelect registers the handler behind this call; that handler unloads this panel and
        // shows the selection page.
        Singleton<GameManager>.Instance.RefreshSelectUIHandle();
    }

    private void OnBtnRestartClick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        // Order matters here: the panel is unloaded, then the game is cleared, the data refreshed
        // and the game started.
        Singleton<UIManager>.Instance.UnLoadUI("UINext");
        Singleton<GameManager>.Instance.ClearGameHandle();
        Singleton<GameManager>.Instance.RefreshData();
        Singleton<GameManager>.Instance.StartGameHandle();
    }

    private void OnBtnShareClick()
    {
    }
}
