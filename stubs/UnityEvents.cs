// Stand-in for Unity's events (UnityEngine.Events): UnityEvent and UnityEvent<T> keep listeners and Invoke calls them in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> _calls = new List<UnityAction>();

		public void AddListener(UnityAction call) => _calls.Add(call);
		/// <summary>
		/// Drops only the first copy of a listener added twice, unlike Unity, whose RemoveListener
		/// drops every copy.
		/// </summary>
		public void RemoveListener(UnityAction call) => _calls.Remove(call);

		public void Invoke()
		{
			foreach (var call in _calls.ToArray())
				call();
		}
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => _calls.Add(call);
		public void RemoveListener(UnityAction<T0> call) => _calls.Remove(call);

		public void Invoke(T0 arg0)
		{
			foreach (var call in _calls.ToArray())
				call(arg0);
		}
	}
}
