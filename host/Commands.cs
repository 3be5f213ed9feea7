// The typed lines a user gives the host: time passing, clicks, hovers, keys, slider drags, a look at the
// screen, and quitting (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Commands
{
	/// <summary>What the pointer is on now.</summary>
	public static GameObject Hovered;

	/// <summary>Runs one typed line; false once the game has quit.</summary>
	public static bool Execute(string line, TextWriter output)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		string arg = string.Join(" ", words.Skip(1));
		switch (words[0])
		{
			case "wait":
				GameLoop.Run(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "click":
				Click(arg, 0, output);
				break;
			case "rightclick":
				Click(arg, 1, output);
				break;
			case "hover":
				Hover(Find(arg, output));
				GameLoop.Frame();
				break;
			case "key":
				Input.Press(words.Skip(1).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray());
				GameLoop.Frame();
				break;
			case "set":
				Slider slider = Find(words[1], output)?.GetComponent<Slider>();
				if (slider != null)
					slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
				GameLoop.Frame();
				break;
			case "switch":
				// The editor's tick on a component: every script of that object on or off.
				GameObject ticked = Find(words[1], output);
				if (ticked != null)
					foreach (MonoBehaviour behaviour in ticked.GetComponents<MonoBehaviour>())
						behaviour.enabled = words[2] == "on";
				GameLoop.Frame();
				break;
			case "show":
				Show(output);
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				output.WriteLine($"unknown command: {words[0]}");
				break;
		}
		return !Application.IsQuitting;
	}

	/// <summary>The active object of that name a user can reach, or null (said on the output).</summary>
	public static GameObject Find(string name, TextWriter output)
	{
		GameObject found = Object.FindObjectsOfType<GameObject>(true).LastOrDefault(o => o.name == name && o.activeInHierarchy && Reachable(o.transform));
		if (found == null)
			output.WriteLine($"no active object named {name}");
		return found;
	}

	/// <summary>On screen and taking the pointer: it and each parent shown, no group letting rays through.</summary>
	static bool Reachable(Transform t)
	{
		for (; t != null; t = t.parent)
			if (!Shown(t) || t.GetComponent<CanvasGroup>()?.blocksRaycasts == false)
				return false;
		return true;
	}

	/// <summary>Not scaled to zero and not faded out by a CanvasGroup on it.</summary>
	static bool Shown(Transform t) =>
		t.localScale.x != 0f && t.localScale.y != 0f && !(t.GetComponent<CanvasGroup>()?.alpha <= 0f);

	static void Hover(GameObject target)
	{
		if (Hovered == target)
			return;
		PointerEventData data = new PointerEventData();
		if (Hovered != null)
			foreach (IPointerExitHandler handler in Hovered.GetComponents<IPointerExitHandler>())
				handler.OnPointerExit(data);
		Hovered = target;
		// The desktop window's resizable edge is the scene's WindowEdge.
		DesktopWindow.PointerOverResizable = target != null && target.name == "WindowEdge";
		if (target == null)
			return;
		// The pointer is on the object: UI positions are screen pixels, world ones go through the camera.
		Input.mousePosition = target.transform is RectTransform || Camera.main == null
			? target.transform.position : Camera.main.WorldToScreenPoint(target.transform.position);
		foreach (IPointerEnterHandler handler in target.GetComponents<IPointerEnterHandler>())
			handler.OnPointerEnter(data);
	}

	static void Click(string name, int button, TextWriter output)
	{
		GameObject target = Find(name, output);
		if (target == null)
			return;
		Hover(target);
		// Buttons and the room answer the left button only; the right one reaches the scripts reading the mouse.
		if (button == 0)
		{
			PointerEventData data = new PointerEventData();
			foreach (IPointerDownHandler handler in target.GetComponents<IPointerDownHandler>())
				handler.OnPointerDown(data);
			foreach (IPointerUpHandler handler in target.GetComponents<IPointerUpHandler>())
				handler.OnPointerUp(data);
			foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
				handler.OnPointerClick(data);
			// A click on the room strip is a click on the desktop window's room.
			if (target.transform.IsChildOf(Scene.World.transform))
				DesktopWindow.ClickRoom();
		}
		Input.PressMouse(button);
		GameLoop.Frame();
	}

	/// <summary>Prints what a user would see: each active object that shows something, the open windows, the character.</summary>
	public static void Show(TextWriter output)
	{
		ActionSequence sequence = ActionSequenceController.Instance?.CurrentActionSequence;
		output.WriteLine($"-- time {Time.time:0.00}s, window {(DesktopWindow.IsOnTop ? "on top" : "not on top")}, "
			+ (sequence == null ? "no sequence" : $"{sequence.actionType}{(sequence.isForcedWork ? " (forced)" : "")} {sequence.time:0}s left"));
		foreach (Transform child in Scene.Root.transform)
			Show(child.gameObject, 0, output);
	}

	static void Show(GameObject go, int depth, TextWriter output)
	{
		if (!go.activeSelf || !Shown(go.transform))
			return;
		List<string> parts = new List<string>();
		foreach (Component c in go.GetComponents<Component>())
		{
			string seen = Describe(c);
			if (seen != null)
				parts.Add(seen);
		}
		if (parts.Count > 0)
		{
			output.WriteLine($"{new string(' ', depth * 2)}{go.name}: {string.Join(", ", parts)}");
			depth++;
		}
		foreach (Transform child in go.transform)
			Show(child.gameObject, depth, output);
	}

	static string State(Animator animator)
	{
		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
		return animator.runtimeAnimatorController?.animationClips.FirstOrDefault(clip => state.IsName(clip.name))?.name ?? "-";
	}

	static string Describe(Component c)
	{
		switch (c)
		{
			case TMP_Text tmp when tmp.enabled && !string.IsNullOrEmpty(tmp.text):
				return $"\"{tmp.text}\"";
			case Text text when text.enabled && !string.IsNullOrEmpty(text.text):
				return $"\"{text.text}\"";
			case Slider slider:
				return $"slider {slider.value:0.###}";
			case Toggle toggle:
				return $"toggle {(toggle.isOn ? "on" : "off")}";
			case Button button:
				return button.interactable ? "button" : "button (off)";
			case Image image when image.enabled:
				return image.type == Image.Type.Filled ? $"fill {image.fillAmount:0.###}" : image.sprite != null ? $"image {image.sprite.name}" : null;
			case SpriteRenderer sprite when sprite.enabled && sprite.sprite != null && sprite.color.a > 0f:
				return $"sprite {sprite.sprite.name}";
			case Animator animator when animator.enabled:
				return $"at ({c.transform.position.x:0.##}, {c.transform.position.y:0.##}) playing {State(animator)}";
			case MenuWindow window:
				return "window open";
			// While the path tester is on, the tiles it colours: blocked, on the drawn path, under the pointer.
			case TileNode tile when Scene.TilemapPathTester.enabled && tile.GetComponent<SpriteRenderer>().color is Color color && !color.Equals(Color.white):
				return tile.IsBlocked ? "tile blocked" : color.Equals(Color.green) ? "tile on path" : "tile under pointer";
		}
		return null;
	}
}
