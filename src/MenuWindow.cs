/*
 * A single menu window tied to one EMenuTypes value. Its exit button asks the shared
 * MenuWindowsController to toggle that type, and Hide plays the panel's hide animation before
 * deactivating the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuWindow : MonoBehaviour
{
    [SerializeField] private EMenuTypes _menuType;
    [SerializeField] private Button _exitButton;
    [SerializeField] private RectTransform _rectTransform;
    [SerializeField] private PannelUiController _pannelUiController;
    [SerializeField] private ShowPanelAnimation _showPanelAnimation;

    public EMenuTypes MenuType => _menuType;

    private void Start()
    {
        _exitButton.onClick.AddListener(OpenClose);
    }

    private void OnDestroy()
    {
        _exitButton.onClick.RemoveListener(OpenClose);
    }

    private void OpenClose()
    {
        MenuWindowsController.Instance.OpenClose(_menuType);
    }

    public void Hide()
    {
        // Deactivation waits for the animation callback, so the window stays visible while it
        // shrinks.
        _showPanelAnimation.Hide(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
