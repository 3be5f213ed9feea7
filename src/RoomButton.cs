/*
 * A scene button that toggles the menu window of its configured type through
 * MenuWindowsController. It fetches the Button component from its own GameObject in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomButton : MonoBehaviour
{
    [SerializeField] private EMenuTypes _menuType;
    private Button _button;

    private void Start()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OpenClose);
    }

    private void OnDestroy()
    {
        _button.onClick.RemoveListener(OpenClose);
    }

    public void OpenClose()
    {
        MenuWindowsController.Instance.OpenClose(_menuType);
    }
}
