/*
 * Back button that plays a sound and shows the warning panel through UIManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBack : MonoBehaviour {

    // Use this for initialization
    void Awake () {
        transform.Find("BtnBack").GetComponent<Button>().onClick.AddListener(() => {
            Singleton<Sound>.Instance.PlayEffect("SelectCorrect");
            bool exists;
            bool isActive;
            GameObject changeUI = Singleton<UIManager>.Instance.LoadUI("UIWarming", out exists, out isActive);
            // Adds UIWarming only when the panel was just created, so reopening a pooled panel
            // does not stack duplicate components.
            if (!exists)
            {
                changeUI.AddComponent<UIWarming>();
            }
        });
    }
}
