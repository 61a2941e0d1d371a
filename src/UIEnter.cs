/*
 * Level entry panel where two mode buttons set the current level's BlockState, hide the panel and
 * start the game through GameManager, while exit returns to the select panel. Each time the panel
 * is enabled it redraws the level number from sprite images laid out for one or two digits.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIEnter : MonoBehaviour {

    // Use this for initialization
    void Awake () {
        transform.Find("BtnModelA").GetComponent<Button>().onClick.AddListener(OnBtnModelAClick);
        transform.Find("BtnModelB").GetComponent<Button>().onClick.AddListener(OnBtnModelBClick);
        transform.Find("BtnExit").GetComponent<Button>().onClick.AddListener(OnBtnExitClick);
    }
	
	void OnBtnModelAClick () {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        // The state is set before StartGameHandle so the game starts in the chosen mode.
        Singleton<GameManager>.Instance.CurrentLevelData.State = BlockState.Scroll;
        // gameObject.name matches the UIManager key because LoadUI names each instance after it.
        Singleton<UIManager>.Instance.UnLoadUI(this.gameObject.name);
        Singleton<GameManager>.Instance.StartGameHandle();
    }
    void OnBtnModelBClick() {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        Singleton<GameManager>.Instance.CurrentLevelData.State = BlockState.Rule;
        Singleton<UIManager>.Instance.UnLoadUI(this.gameObject.name);
        Singleton<GameManager>.Instance.StartGameHandle();
    }
    /// <summary>
    /// 退出界面
    /// </summary>
    private void OnBtnExitClick()
    {
        Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
        Singleton<UIManager>.Instance.UnLoadUI(this.gameObject.name);
        bool exists;
        bool isActive;
        Singleton<UIManager>.Instance.LoadUI("UISelect", out exists, out isActive);
    }
    /// <summary>
    /// 刷新Level
    /// </summary>
    private void OnEnable()
    {
        // OnEnable runs whenever LoadUI reactivates the pooled panel, so the number follows the
        // current level.
        RefreshTxtLevel();
    }
    private void RefreshTxtLevel() {
        // LevelID is zero-based, so ID 11 displays as "12".
        int number = Singleton<GameManager>.Instance.CurrentLevelData.LevelID + 1;

        Image ImgDi = transform.Find("LevelNumber/ImgDi").GetComponent<Image>();
        Image ImgGuan = transform.Find("LevelNumber/ImgGuan").GetComponent<Image>();
        Image ImgNum1 = transform.Find("LevelNumber/ImgNum1").GetComponent<Image>();
        Image ImgNum2 = transform.Find("LevelNumber/ImgNum2").GetComponent<Image>();
        string numberString = number.ToString();
        //显示一位数关卡
        if (numberString.Length == 1)//个位数
        {
            StartCoroutine(Singleton<ResourceManager>.Instance.LoadSprite("Numbers/" + numberString, ImgNum1));
            ImgNum2.gameObject.SetActive(false);

            // A single digit is centered at x 0 between the two labels at -80 and 80.
            ImgDi.transform.localPosition = new Vector3(-80, 150);
            ImgGuan.transform.localPosition = new Vector3(80, 150);
            ImgNum1.transform.localPosition = new Vector3(0, 150);

        }
        //显示两位数关卡
        else if (numberString.Length == 2) //十位数
        {
            ImgNum2.gameObject.SetActive(true);

            // Indexing the string yields chars, so ID 11 loads "Numbers/1" and "Numbers/2".
            StartCoroutine(Singleton<ResourceManager>.Instance.LoadSprite("Numbers/" + numberString[0], ImgNum1));
            StartCoroutine(Singleton<ResourceManager>.Instance.LoadSprite("Numbers/" + numberString[1], ImgNum2));

            // The labels move out to -90 and 90 to leave room for digits at -25 and 25. Numbers of
            // three or more digits match neither branch and leave the layout unchanged.
            ImgDi.transform.localPosition = new Vector3(-90, 150);
            ImgGuan.transform.localPosition = new Vector3(90, 150);
            ImgNum1.transform.localPosition = new Vector3(-25, 150);
            ImgNum2.transform.localPosition = new Vector3(25, 150);
        }
    }
}
