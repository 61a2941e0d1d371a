/*
 * Download panel exposing write-only setters for its tip text and progress slider; both rely on
 * Awake having found the child components first.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIDownload : MonoBehaviour
{
    Text txtTip;
    Slider sliderProgress;

    /// <summary>
    /// 下载中
    /// </summary>
    public string TxtTip {
        set {
            txtTip.text = value;
        }
    }
    /// <summary>
    /// 下载进度
    /// </summary>
    public float SliderProgress {
        set {
            sliderProgress.value = value;
        }
    }

    // Use this for initialization
    private void Awake()
    {
        txtTip = transform.Find("txtTip").GetComponent<Text>();
        sliderProgress = transform.Find("sliderProgress").GetComponent<Slider>();
    }
}
