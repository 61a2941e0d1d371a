/*
 * Drives one level button on the selection screen. A click checks IsUnlocked against saved pass
 * data and CanPlay against a saved integer. A playable level becomes GameManager's current level
 * and swaps UISelect for UIEnter, an unlocked but unplayable one opens UIPay, and a locked one
 * plays a fault sound.
 */
using UnityEngine;
using UnityEngine.UI;
using EventSystem = UnityEngine.EventSystems;
/// <summary>
/// 选关节点属性
/// </summary>
public class LevelShowItem : MonoBehaviour, EventSystem.IPointerClickHandler
{
    public LevelData data;
    public Image imgLock;

    void Awake()
    {
        // The button's own Image is reused to show either the lock or the level's icon.
        imgLock = GetComponent<Image>();
    }

    public bool IsUnlocked
    {
        get
        {
            // True when the level's ID is at most the stored passed-level ID, meaning the level is
            // available. Without a saved value, _data may be null.
            PassLevelData _data = JsonUtility.FromJson<PassLevelData>(PlayerPrefs.GetString(";dsajfmknsadklfnnfksladnfleh,xcnljnasdlkjlf"));
            return data.LevelID <= _data.LevelId;
        }
    }

    private bool CanPlay
    {
        get
        {
            // Strict less-than: with a stored value of 3, only IDs up to 2 are playable.
            return data.LevelID < PlayerPrefs.GetInt("klskdfaaaaaaaaaaaaaanacaaamaaaaaaaaaaaafhnsadfiol");
        }
    }

    public void OnPointerClick(EventSystem.PointerEventData eventData)
    {
        Debug.Log("CLicked: " + data.LevelID + "  " + IsUnlocked);
        if (IsUnlocked)
        {
            Debug.Log("This level is UnLocked");
            if (CanPlay)
            {
                Debug.Log("This level Can Play");
                Sound.Instance.PlayEffect("SelectCorrect");
                GameManager.Instance.CurrentLevelData = data;
                UIManager.Instance.UnLoadUI("UISelect");
                bool _exists;
                bool _isActive;
                GameObject _targetObj = UIManager.Instance.LoadUI("UIEnter", out _exists, out _isActive);

                // A newly created UI object gets its script added here; a reused one already has
                // it.
                if (!_exists)
                {
                    _targetObj.AddComponent<UIEnter>();
                }
            }
            else
            {
                Debug.Log("This level Can Not Play");
                bool _exists;
                bool _isActive;
                GameObject _targetObj = UIManager.Instance.LoadUI("UIPay", out _exists, out _isActive);
                if (!_exists)
                {
                    _targetObj.AddComponent<UIPay>();
                }
                // Called on every open, whether the panel is new or reused.
                _targetObj.GetComponent<UIPay>().SetImage();
            }
        }
        else
        {
            Sound.Instance.PlayEffect("SelectFault");
            Debug.Log("This level is locked");
        }
    }

    public void ShowItem(bool isUnlocked)
    {
        // False shows the lock sprite and true shows the level's icon.
        if (!isUnlocked)
        {
            // The sprite is loaded in a coroutine running on this item.
            StartCoroutine(ResourceManager.Instance.LoadSprite("Icons/Lock", imgLock));
        }
        else
        {
            StartCoroutine(ResourceManager.Instance.LoadSprite(data.IconPath, imgLock));
        }
    }
}
