/*
 * Base class for player actions. It holds state flags that derived systems set, and offers
 * frame-driven waits that add up Time.deltaTime after each Update yield and pass every frame's
 * delta to an optional callback. Interrupt raises IsInterrupted, which the interruptible waits
 * check every frame so they can stop early.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class ActionSystem : MonoBehaviour
{
	[SerializeField] 
	private EPlayerAction _actionType;
	
	public bool IsInterrupted { get; set; }
	
	public bool IsEndAnimationInProgress { get; protected set; }
	
	public bool IsStarted { get; protected set; } = false;

	private bool _isInProgress = false;
	
	public bool IsInProgress
	{
		get => _isInProgress;
		protected set
		{
			if (_isInProgress != value)
			{
				_isInProgress = value;
			}
		}
	}
	
	public bool IsPaused { get; protected set; }

	public bool CanInterrupt { get; protected set; } = true;

	public float Duration { get; protected set; }
	
	public EPlayerAction PlayerActionType => _actionType;
	
	public float EndAnimationTime { get; protected set; }
	
	public bool IsInUnbreakableAnimationState { get; protected set; }
	
	protected async UniTask WaitForSecondsAsync(
		float seconds,
		Action<float> onTickDelta = null,
		CancellationToken token = default)
	{
		// A zero or negative time returns at once without yielding a frame.
		if (seconds <= 0f) return;

		float elapsed = 0f;
		while (elapsed < seconds && !token.IsCancellationRequested)
		{
			await UniTask.Yield(PlayerLoopTiming.Update, token);

			float dt = Time.deltaTime;
			elapsed += dt;
			onTickDelta?.Invoke(dt);
		}
	}
	
	protected async UniTask WaitWithTimerAsyncForWorkWithInterrupt(TimerClass timerClass, Action<float> onTickDelta = null,
		CancellationToken token = default)
	{
		while (timerClass.time > 0f && !IsInterrupted && !token.IsCancellationRequested)
		{
			await UniTask.Yield(PlayerLoopTiming.Update, token);
			
			float dt = Time.deltaTime;
			// Counts timerClass.time down in place; it can end below zero by up to one frame's
			// delta.
			timerClass.time -= dt;
			onTickDelta?.Invoke(dt);
		}
	}
	
	protected async UniTask WaitWithTimerAsyncForWorkOnTableWithInterrupt(string baseMessage, Action<float> onTickDelta = null,
		CancellationToken token = default)
	{
		while (!IsInterrupted && !token.IsCancellationRequested)
		{
			// This wait has no time limit: it lasts as long as the paint system exists and reports
			// progress, checked before each frame.
			if (MiniaturePaintSystem.Instance == null || !MiniaturePaintSystem.Instance.IsInProgress)
			{
				break;
			}
			
			await UniTask.Yield(PlayerLoopTiming.Update, token);

			float dt = Time.deltaTime;
			
			onTickDelta?.Invoke(dt);
		}
	}

	protected async UniTask WaitWithTimerAsyncWithInterrupt(
		float time,
		string baseMessage = null,
		Action<float> onTickDelta = null,
		CancellationToken token = default)
	{
		float elapsed = 0f;

		try
		{
			while (elapsed < time && !IsInterrupted && !token.IsCancellationRequested)
			{
				await UniTask.Yield(PlayerLoopTiming.Update, token);

				float dt = Time.deltaTime;
				elapsed += dt;
				onTickDelta?.Invoke(dt);
			}

			// Turns a cancelled exit into the exception caught below, so cancellation during or
			// after the loop ends with a log instead of propagating; an interrupt just ends the
			// loop.
			token.ThrowIfCancellationRequested();
		}
		catch (OperationCanceledException)
		{
			Debug.Log("WaitWithTimerAsyncWithInterrupt cancelled");
		}
	}
	
	public virtual void Interrupt()
	{
		IsInterrupted = true;
		IsInProgress = false;
	}

	/// <summary>
	/// These hooks are empty and complete at once unless a derived system overrides them.
	/// </summary>
	public virtual async UniTask PlayAnimationEnd()
	{
		
	}

	public virtual async UniTask PlayEndAnimationIfInterrupted()
	{
		
	}

	public virtual void DisableStartAnimation()
	{
		
	}

	/// <summary>
	/// Sets Duration directly, bypassing any calculation; ActionController uses it for the fixed
	/// third-of-day split.
	/// </summary>
	public void ForceUpdateDuration(float time)
	{
		Duration = time;
	}
}
