/*
 * A singleton that owns the menu windows and UI initers. Start runs each initer's Init and then
 * deactivates every window. OpenClose toggles the window matching a type and hides all the others.
 */
using DG.Tweening;
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

public class MenuWindowsController : MonoBehaviour
{
    [SerializeField] private List<MenuWindow> _menuWindows = new List<MenuWindow>();
    [SerializeField] private List<UiIniter> _uiIniters = new List<UiIniter>();
    [SerializeField] private InfoUiController _infoUiController;

    public static MenuWindowsController Instance { get; private set; }

    public InfoUiController InfoUiController => _infoUiController;

    private void Awake()
    {
        // The first instance keeps Instance and any later one destroys its own GameObject, so
        // MenuWindow and RoomButton calls reach the first controller.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        foreach (var uiIniter in _uiIniters)
        {
            uiIniter.Init();
        }

        foreach (var item in _menuWindows)
            item.gameObject.SetActive(false);
    }

    /// <summary>
    /// Example: with window A active and B inactive, OpenClose(B) activates B and calls Hide on A.
    /// Calling OpenClose(B) again calls Hide on B. Hide is called on every non-matching window,
    /// whether it is active or not.
    /// </summary>
    public void OpenClose(EMenuTypes menuType)
    {
        foreach (var item in _menuWindows)
        {
            if (item.MenuType == menuType)
            {
                if (!item.gameObject.activeSelf)
                {
                    item.gameObject.SetActive(true);
                }
                else
                {
                    item?.Hide();
                }
            }
            else
            {
                item?.Hide();
            }
        }
    }
}
