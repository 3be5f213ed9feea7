using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs the day: the sequences of SO_ActionsConfig, in order of their start time, last as long as
/// ActionController.CalculateActionTimeForAllActivities set, then sleep comes when
/// SleepActionSystem asks for it, and waking up starts the next day.
/// </summary>
public class ActionSequenceController : MonoBehaviour
{
	public static ActionSequenceController Instance;

	[SerializeField]
	private ActionController _actionController;
	[SerializeField]
	private SO_ActionsConfig _actionsConfig;

	private List<ActionSequence> _sequences = new List<ActionSequence>();
	/// <summary>
	/// The sequence that starts once the current one has played its end.
	/// </summary>
	private ActionSequence _nextSequence;
	private float _readyToSleepTime;

	public ActionSequence CurrentActionSequence { get; private set; }

	public ActionSequence NextActionSequence => _sequences.Count > 0 ? _sequences[0] : null;

	public bool IsForcedWork => CurrentActionSequence != null && CurrentActionSequence.isForcedWork;

	public bool IsPaused { get; private set; }

	public float TimeWithoutSleepWhileWorkModifier { get; private set; } = 1f;

	public event Action<EPlayerAction> OnStartSequence;

	private SleepActionSystem SleepActionSystem => _actionController.SleepActionSystem;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		_actionController.OnCalculateActionTimeForAllActivities += CalculateActionTimeHandler;
		SleepActionSystem.OnReadyToSleep += ReadyToSleepHandler;
		SleepActionSystem.OnWakeUpForInterrupting += WakeUpForInterruptingHandler;
		BurnOutSystem.Instance.OnBurnOut += BurnOutHandler;
	}

	private void OnDestroy()
	{
		_actionController.OnCalculateActionTimeForAllActivities -= CalculateActionTimeHandler;
		SleepActionSystem.OnReadyToSleep -= ReadyToSleepHandler;
		SleepActionSystem.OnWakeUpForInterrupting -= WakeUpForInterruptingHandler;
		BurnOutSystem.Instance.OnBurnOut -= BurnOutHandler;
	}

	private void Update()
	{
		if (IsPaused || CurrentActionSequence == null) return;

		CurrentActionSequence.time -= Time.deltaTime;
		UpdateStats();

		// Sleep ends when the character wakes up, not by its time.
		if (CurrentActionSequence.time > 0 || _nextSequence != null || CurrentActionSequence.actionType == EPlayerAction.sleep) return;

		// The last sequence of the day goes on until sleep is asked for.
		ActionSequence next = NextActionSequence;
		if (next == null) return;

		// Work that can't stop now gets a little more time and stops at its next chance.
		if (!IsWorkGoingOn(next) && !GetActionSystem(CurrentActionSequence.actionType).CanInterrupt)
		{
			_actionController.WorkActionSystem.SetInterruptIfPossible(true);
			CurrentActionSequence.time += _actionController.WorkActionSystem.GetAddedTimeToSequenceIfCantInterrupr();
			return;
		}

		ChangeSequence(next, false);
	}

	private void CalculateActionTimeHandler()
	{
		_sequences.Clear();
		foreach (ActionConfig config in _actionsConfig.ActionConfigs.OrderBy(entry => GameTimeSystem.Instance.GetGameMinutesFromHours(entry.Hour, entry.Minute)))
		{
			// Sleep has no duration here: it comes from OnReadyToSleep. After the finale there is no work.
			float duration = GetActionSystem(config.Action).Duration;
			if (duration > 0 && !(config.Action == EPlayerAction.work && FinalSystem.Instance.IsFinalSecondPartCompleted))
			{
				_sequences.Add(new ActionSequence(config.Action, duration));
			}
		}

		StatsDebugger stats = StatsDebugger.Instance;
		stats.lengthWork = _actionController.WorkActionSystem.Duration;
		stats.lengthWatchTv = _actionController.WatchTVActionSystem.Duration;
		stats.lengthAny = _actionController.AnyActionSystem.Duration;
		stats.lengthDay = _sequences.Sum(sequence => sequence.time) + SleepActionSystem.WantedSleepDuration;

		// Work forced from sleep keeps its place; it starts on OnWakeUpForInterrupting.
		if (_nextSequence == null && (CurrentActionSequence == null || CurrentActionSequence.actionType == EPlayerAction.sleep))
		{
			StartSequence(NextActionSequence);
		}
	}

	private void ReadyToSleepHandler()
	{
		_readyToSleepTime = Time.time;
		_sequences.Clear();
		_sequences.Add(new ActionSequence(EPlayerAction.sleep, 0));

		// Forced work is finished first, and the sleep gets shorter by that delay.
		if (IsForcedWork) return;

		CurrentActionSequence.time = 0;
		if (_nextSequence != null && !_nextSequence.isForcedWork)
		{
			_nextSequence = NextActionSequence;
		}
	}

	private void WakeUpForInterruptingHandler()
	{
		ActionSequence work = _nextSequence;
		_nextSequence = null;
		StartSequence(work);
	}

	private void BurnOutHandler()
	{
		IsPaused = true;
		_nextSequence = null;
	}

	private async void ChangeSequence(ActionSequence next, bool isInterrupted)
	{
		ActionSystem actionSystem = GetActionSystem(CurrentActionSequence.actionType);
		_nextSequence = next;

		if (!IsWorkGoingOn(next))
		{
			await (isInterrupted ? actionSystem.PlayEndAnimationIfInterrupted() : actionSystem.PlayAnimationEnd());
		}

		// Another change or a burnout may have come during the end animation.
		if (_nextSequence == null) return;

		next = _nextSequence;
		_nextSequence = null;
		StartSequence(next);
	}

	/// <summary>
	/// The sequence is current before its action starts, since the action systems read its time;
	/// it leaves the queue only after, so AnyActionSystem.Interrupt sees it as the next one.
	/// </summary>
	private void StartSequence(ActionSequence sequence)
	{
		bool isWorkGoingOn = IsWorkGoingOn(sequence);
		CurrentActionSequence = sequence;

		if (!sequence.isForcedWork)
		{
			TimeWithoutSleepWhileWorkModifier = 1f;
		}

		switch (sequence.actionType)
		{
			case EPlayerAction.sleep:
				// A late sleep is shorter by the delay, so the day keeps its length.
				SleepActionSystem.ChangeSleepDuration(SleepActionSystem.GetDefaultSleepDuration() - (Time.time - _readyToSleepTime) - SleepActionSystem.WantedSleepDuration);
				sequence.time = SleepActionSystem.WantedSleepDuration;
				_actionController.ExecuteSleep();
				break;
			case EPlayerAction.work:
				if (!isWorkGoingOn)
				{
					_actionController.ExecuteWork();
				}
				break;
			case EPlayerAction.watchTv:
				_actionController.ExecuteWatchTv();
				break;
			default:
				_actionController.ExecuteAny();
				break;
		}

		_sequences.Remove(sequence);
		OnStartSequence?.Invoke(sequence.actionType);
	}

	/// <summary>
	/// Work followed by work goes on as it is: restarting it would play the sit-down again.
	/// </summary>
	private bool IsWorkGoingOn(ActionSequence next)
	{
		return next.actionType == EPlayerAction.work && CurrentActionSequence?.actionType == EPlayerAction.work
			&& !_actionController.WorkActionSystem.IsInterrupted;
	}

	private ActionSystem GetActionSystem(EPlayerAction action)
	{
		switch (action)
		{
			case EPlayerAction.sleep:
				return _actionController.SleepActionSystem;
			case EPlayerAction.work:
				return _actionController.WorkActionSystem;
			case EPlayerAction.watchTv:
				return _actionController.WatchTVActionSystem;
			default:
				return _actionController.AnyActionSystem;
		}
	}

	private void UpdateStats()
	{
		StatsDebugger stats = StatsDebugger.Instance;
		stats.nowAction = CurrentActionSequence.actionType;
		stats.remainTime = CurrentActionSequence.time;
		stats.nextAction = NextActionSequence?.actionType ?? EPlayerAction.none;

		switch (CurrentActionSequence.actionType)
		{
			case EPlayerAction.work:
				stats.timeWork = CurrentActionSequence.time;
				break;
			case EPlayerAction.watchTv:
				stats.timeWatchTv = CurrentActionSequence.time;
				break;
			case EPlayerAction.any:
				stats.timeAny = CurrentActionSequence.time;
				break;
		}
	}

	/// <summary>
	/// Work in place of what is going on, for that sequence's time left times its coefficient
	/// (sleep 0.3, TV 0.9, other 1 by default). From sleep the character first wakes up, and that
	/// work tires more; on the way to bed, the bed waits until the work is done.
	/// </summary>
	public void ForceWork()
	{
		SO_ActionFreshConfig config = GameItemsDatabase.Instance.GetActionFreshConfig();
		ActionSequence current = CurrentActionSequence;
		float coefficient = config.OtherForForcedWorkCoefficient;
		if (current?.actionType == EPlayerAction.sleep)
		{
			coefficient = config.SleepForForcedWorkCoefficient;
		}
		else if (current?.actionType == EPlayerAction.watchTv)
		{
			coefficient = config.WathcTVForForcedWorkCoefficient;
		}

		ActionSequence work = new ActionSequence(EPlayerAction.work, (current?.time ?? 0) * coefficient, true);

		if (current == null)
		{
			StartSequence(work);
			return;
		}

		if (current.actionType == EPlayerAction.sleep)
		{
			if (SleepActionSystem.SleepPhase != SleepPhases.none)
			{
				TimeWithoutSleepWhileWorkModifier = 1f + config.ForcedWorkCoefficient;
				_nextSequence = work;
				SleepActionSystem.InterruptFromWork();
				SleepActionSystem.Interrupt();
				return;
			}

			_sequences.Insert(0, current);
		}

		ChangeSequence(work, true);
	}

	public void SetCurrentSequenceTime(EPlayerAction action, float time)
	{
		if (CurrentActionSequence?.actionType == action)
		{
			CurrentActionSequence.time = time;
		}
	}

	/// <summary>
	/// Keeps work painting until the burnout can begin; a burnout found at wake-up starts work for
	/// that time.
	/// </summary>
	public void AddTimeToWorkSequenceIfBurnout(float time)
	{
		if (CurrentActionSequence?.actionType == EPlayerAction.work)
		{
			CurrentActionSequence.time += time;
		}
		else
		{
			StartSequence(new ActionSequence(EPlayerAction.work, time));
		}
	}

	/// <summary>
	/// Drops the day the burnout broke off; the day calculated next starts afresh.
	/// </summary>
	public void AbortFromBurnOut()
	{
		IsPaused = false;
		CurrentActionSequence = null;
		_sequences.Clear();
	}

	public void TryForcedSetTimeToAnyAction(float time)
	{
		SetCurrentSequenceTime(EPlayerAction.any, time);
	}

	public void TryRemoveAllWork()
	{
		_sequences.RemoveAll(sequence => sequence.actionType == EPlayerAction.work);
		_actionController.WorkActionSystem.ResetAfterFinal();
		SetCurrentSequenceTime(EPlayerAction.work, 0);
	}
}

public class ActionSequence
{
	public EPlayerAction actionType;
	/// <summary>
	/// Seconds left; 0 ends the sequence.
	/// </summary>
	public float time;
	public bool isForcedWork;

	public ActionSequence(EPlayerAction actionType, float time, bool isForcedWork = false)
	{
		this.actionType = actionType;
		this.time = time;
		this.isForcedWork = isForcedWork;
	}
}
