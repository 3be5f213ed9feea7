// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, RectTransformUtility): components keep their values and raise their events; the host dispatches pointer events by calling the handler interfaces.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
		public Camera pressEventCamera;
	}

	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
		// Unity fades the renderer's tint over the duration; here the tint (shown as color times tint) changes at once.
		public Color tint { get; private set; } = Color.white;

		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			tint = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, tint.a);
		}
	}

	public class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Filled }
		public enum FillMethod { Vertical }
		public enum OriginVertical { Bottom }

		float _fillAmount = 1f;
		public Sprite sprite;
		public Type type;
		public FillMethod fillMethod;
		public int fillOrigin;
		public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public class Mask : MonoBehaviour
	{
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;

		// Unity also refuses interaction when an enclosing CanvasGroup is not interactable.
		public bool IsInteractable()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled && !group.interactable)
					return false;
			}
			return interactable;
		}

		protected bool CanClick => enabled && gameObject.activeInHierarchy && IsInteractable();
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public UnityEvent onClick = new UnityEvent();

		public void OnPointerClick(PointerEventData eventData)
		{
			if (CanClick)
				onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		bool _isOn;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		public bool isOn
		{
			get => _isOn;
			set
			{
				if (_isOn == value)
					return;
				_isOn = value;
				onValueChanged.Invoke(value);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (CanClick)
				isOn = !isOn;
		}
	}

	// The host sets minValue/maxValue before value, since value is clamped when set.
	public class Slider : Selectable
	{
		float _value;
		public float minValue, maxValue = 1f;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();

		public float value
		{
			get => _value;
			set
			{
				value = Mathf.Clamp(value, minValue, maxValue);
				if (_value == value)
					return;
				_value = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text;
		}

		public List<OptionData> options = new List<OptionData>();
		public int value;
		public Text captionText;
	}
}

namespace UnityEngine
{
	// UI objects sit in screen space: a RectTransform's position is its pivot in screen pixels; a camera maps world points to it.
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector2 point = cam == null ? screenPoint : cam.ScreenToWorldPoint(screenPoint);
			localPoint = point - (Vector2)rect.position;
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var p);
			var r = rect.rect;
			return p.x >= r.x && p.x <= r.x + r.width && p.y >= r.y && p.y <= r.y + r.height;
		}
	}
}
