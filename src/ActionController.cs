/*
 * Coordinates four action components that live on the same GameObject. Awake looks them up and
 * publishes this object as the static Instance. Each Execute call interrupts every system before
 * starting its own. CalculateActionTimeForAllActivities splits a day's time among work, TV and the
 * catch-all action, then raises an event.
 */
using System;
using UnityEngine;

public class ActionController : MonoBehaviour
{
	public static ActionController Instance;

	private SleepActionSystem _sleepActionSystem;
	private WorkActionSystem _workActionSystem;
	private WatchTVActionSystem _watchTvActionSystem;
	private AnyActionSystem _anyActionSystem;
	
	public SleepActionSystem SleepActionSystem => _sleepActionSystem;

	public WorkActionSystem WorkActionSystem => _workActionSystem;

	public WatchTVActionSystem WatchTVActionSystem => _watchTvActionSystem;

	public AnyActionSystem AnyActionSystem => _anyActionSystem;

	/// <summary>
	/// Order matters here: index 0 is the catch-all system, so the Get methods below report it
	/// first when several flags are set.
	/// </summary>
	private ActionSystem[] _actionSystems = new ActionSystem[4];
	
	public event Action OnCalculateActionTimeForAllActivities;
	
	private void Awake()
	{
		InitializeActionSystems();
		Instance = this;
	}
	
	private void InitializeActionSystems()
	{
		_anyActionSystem = GetComponent<AnyActionSystem>();
		_sleepActionSystem = GetComponent<SleepActionSystem>();
		_workActionSystem = GetComponent<WorkActionSystem>();
		_watchTvActionSystem = GetComponent<WatchTVActionSystem>();
		_actionSystems[0] = _anyActionSystem;
		_actionSystems[1] = _sleepActionSystem;
		_actionSystems[2] = _workActionSystem;
		_actionSystems[3] = _watchTvActionSystem;
	}
	
	public void InterruptAll()
	{
		foreach (ActionSystem actionSystem in _actionSystems)
		{
			actionSystem.Interrupt();
		}
	}

	public void CalculateActionTimeForAllActivities()
	{
		// Below the freshness limit, work gets no time and TV and the catch-all action each get a
		// third of the day; for example, a 300 s day gives 0, 100 and 100 s.
		float limitFresh = GameItemsDatabase.Instance.GetActionFreshConfig().FreshLimitToNotWorkAllDay;
		if (FloatComparer.IsLessThan(FreshSystem.Instance.FreshValue, limitFresh, 0.01f))
		{
			float dayLength = GameItemsDatabase.Instance.GetTimeConfig().DayLengthInRealSeconds;
			_workActionSystem.ForceUpdateDuration(0);
			_watchTvActionSystem.ForceUpdateDuration( dayLength / 3);
			_anyActionSystem.ForceUpdateDuration(dayLength / 3);
		}
		else
		{
			_workActionSystem.UpdateWorkTime();

			// The same third-of-day split applies when the recomputed work time is zero or less.
			if (FloatComparer.IsLessThanOrEqual(_workActionSystem.Duration, 0, 0.01f))
			{
				float dayLength = GameItemsDatabase.Instance.GetTimeConfig().DayLengthInRealSeconds;
				_workActionSystem.ForceUpdateDuration( 0);
				_watchTvActionSystem.ForceUpdateDuration( dayLength / 3);
				_anyActionSystem.ForceUpdateDuration(dayLength / 3);
			}
			else
			{
				// TV time comes from the work duration and the base daily work time; the catch-all
				// action's share is returned through anyTime and passed on.
				_watchTvActionSystem.UpdateWatchTvTime(_workActionSystem.Duration, _workActionSystem.GetBaseWorkTimeForDay(), out float anyTime);
				_anyActionSystem.UpdateAnyTime(_workActionSystem.Duration, _watchTvActionSystem.Duration, anyTime);
			}
		}
        
		OnCalculateActionTimeForAllActivities?.Invoke();
	}
	
	public void ExecuteSleep()
	{
		// This guard stops a second sleep request from interrupting and restarting a sleep that is
		// already running; the other Execute methods have no such guard.
		if (_sleepActionSystem.IsInProgress)
		{
			return;
		}
		
		InterruptAll();
		
		_sleepActionSystem.Execute();
	}
	
	public void ExecuteWatchTv()
	{
		InterruptAll();
		
		_watchTvActionSystem.Execute();
	}
	
	public void ExecuteWork()
	{
		InterruptAll();
		
		_workActionSystem.Execute();
	}
	
	public void ExecuteAny()
	{
		InterruptAll();
		
		_anyActionSystem.Execute();
	}
	
	public EPlayerAction GetCurrentActiveAction()
	{
		for (int i = 0; i < _actionSystems.Length; i++)
		{
			if (_actionSystems[i].IsInProgress)
			{
				return _actionSystems[i].PlayerActionType;
			}
		}
		
		// Also returned when nothing is in progress, so being idle and running the catch-all
		// action look the same to callers.
		return EPlayerAction.any;
	}

	public EPlayerAction GetCurrentStartedAction()
	{
		for (int i = 0; i < _actionSystems.Length; i++)
		{
			if (_actionSystems[i].IsStarted)
			{
				return _actionSystems[i].PlayerActionType;
			}
		}
		
		return EPlayerAction.any;
	}
}
