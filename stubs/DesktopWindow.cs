// Stand-in for the desktop window the game runs in (a host, not the game): it keeps the on-top state
// it is told, whether another window lies above it, and whether the pointer is over its resizable edge.
using System;
using UnityEngine;

public static class DesktopWindow
{
	public static bool IsOnTop { get; set; }
	public static bool IsOtherWindowAbove { get; set; }
	public static bool PointerOverResizable { get; set; }

	public static event Action OnRoomClicked;

	static DesktopWindow()
	{
		GameLoop.OnClear += () => IsOnTop = IsOtherWindowAbove = PointerOverResizable = false;
	}

	public static void ClickRoom()
	{
		OnRoomClicked?.Invoke();
	}
}
