using System;
using UnityEngine;

/// <summary>
/// Keeps the game's desktop window on top or not, tells whether another window covers it, and
/// reports the pointer coming onto or leaving the window's resizable edge and clicks on the room.
/// </summary>
public class TransparentWindowAndDragger : MonoBehaviour
{
	public static TransparentWindowAndDragger Instance;

	private bool _isMouseOverResizable;

	public event Action<bool> OnMouseOverResizableChanged;
	public event Action OnClickedRoom;

	private void Awake()
	{
		Instance = this;
		DesktopWindow.OnRoomClicked += ClickedRoomHandler;
	}

	private void OnDestroy()
	{
		DesktopWindow.OnRoomClicked -= ClickedRoomHandler;
	}

	private void Update()
	{
		// Raised every frame the pointer stays on the edge, and once when it leaves.
		bool isMouseOverResizable = DesktopWindow.PointerOverResizable;
		if (!isMouseOverResizable && !_isMouseOverResizable)
		{
			return;
		}

		_isMouseOverResizable = isMouseOverResizable;
		OnMouseOverResizableChanged?.Invoke(isMouseOverResizable);
	}

	private void ClickedRoomHandler()
	{
		OnClickedRoom?.Invoke();
	}

	public void ChangeOnTopAllWindows(bool value)
	{
		DesktopWindow.IsOnTop = value;
	}

	public bool IsOtherWindowOnTop()
	{
		return DesktopWindow.IsOtherWindowAbove;
	}
}
