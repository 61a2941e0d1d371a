/*
 * Quit confirmation where cancel hides the dialog through UIManager and confirm closes the
 * application, each after a click sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIExit : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        transform.Find("Content/BtnCancel").GetComponent<Button>().onClick.AddListener(() => {
            Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
            Singleton<UIManager>.Instance.UnLoadUI("UIExit");
        });
        transform.Find("Content/BtnSure").GetComponent<Button>().onClick.AddListener(() => {
            Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
            Application.Quit();
        });
    }
}
