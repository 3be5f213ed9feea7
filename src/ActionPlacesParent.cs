/*
 * Returns the first active place in inspector order, or the _empty fallback when no place is
 * active.
 */
using UnityEngine;

public class ActionPlacesParent : MonoBehaviour
{
	[SerializeField]
	private ActionPlace[] _places;
	
	[SerializeField]
	private ActionPlace _empty;

	public ActionPlace GetActiveActionPlace()
	{
		foreach (var place in _places)
		{
			if (place.gameObject.activeSelf)
			{
				return place;
			}
		}
		return _empty;
	}
}
