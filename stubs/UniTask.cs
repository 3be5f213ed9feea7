// Stand-in for Cysharp UniTask (Cysharp.Threading.Tasks): awaitable UniTask whose waits resume on later frames of GameLoop.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
	public enum PlayerLoopTiming { FixedUpdate, Update, PostLateUpdate }

	// The state behind a UniTask: done once, then runs its continuations on the thread that finishes it.
	internal sealed class Promise
	{
		internal bool Done, Shown;
		internal Exception Error;
		internal Action Next, Move;

		internal void Finish(Exception e)
		{
			if (Done) return;
			Done = true;
			Error = e;
			Action next = Next;
			Next = null;
			if (next != null) next();
			else if (Shown && e != null && !(e is OperationCanceledException)) Debug.LogException(e);
		}
	}

	[AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
	public readonly struct UniTask
	{
		private readonly Promise _promise;

		internal UniTask(Promise promise)
		{
			_promise = promise;
		}

		public Awaiter GetAwaiter() => new Awaiter(_promise);

		public readonly struct Awaiter : ICriticalNotifyCompletion
		{
			private readonly Promise _promise;

			internal Awaiter(Promise promise)
			{
				_promise = promise;
			}

			public bool IsCompleted => _promise == null || _promise.Done;

			public void GetResult()
			{
				if (_promise?.Error != null) ExceptionDispatchInfo.Throw(_promise.Error);
			}

			public void OnCompleted(Action continuation)
			{
				if (IsCompleted) continuation();
				else _promise.Next += continuation;
			}

			public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
		}

		public static UniTask Yield(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
			=> Wait(timing, cancellationToken, () => true);

		public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
			CancellationToken cancellationToken = default)
			=> Wait(delayTiming, cancellationToken, () => --delayFrameCount <= 0);

		public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false,
			PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
			=> Seconds(millisecondsDelay / 1000f, ignoreTimeScale, delayTiming, cancellationToken);

		public static UniTask WaitForSeconds(float duration) => Seconds(duration, false, PlayerLoopTiming.Update, default);

		public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
			CancellationToken cancellationToken = default)
			=> Wait(timing, cancellationToken, predicate);

		// Resumes after this frame's LateUpdate, the last phase of the stand-in's frame.
		public static UniTask WaitForEndOfFrame() => Wait(PlayerLoopTiming.PostLateUpdate, default, () => true, true);

		private static UniTask Seconds(float seconds, bool unscaled, PlayerLoopTiming timing, CancellationToken token)
			=> Wait(timing, token, () => (seconds -= unscaled ? Time.unscaledDeltaTime : Time.deltaTime) <= 1e-5f);

		// Checks the token and then `done` once per frame at the timing's phase, from the frame after this one
		// (or this one if thisFrame), and finishes the UniTask when either says so.
		private static UniTask Wait(PlayerLoopTiming timing, CancellationToken token, Func<bool> done, bool thisFrame = false)
		{
			Promise promise = new Promise();
			if (token.IsCancellationRequested)
			{
				promise.Finish(new OperationCanceledException(token));
				return new UniTask(promise);
			}
			int frame = thisFrame ? -1 : Time.frameCount;
			PlayerLoop.Add(timing, () =>
			{
				if (Time.frameCount == frame) return false;
				if (token.IsCancellationRequested)
				{
					promise.Finish(new OperationCanceledException(token));
					return true;
				}
				bool finished;
				try
				{
					finished = done();
				}
				catch (Exception e)
				{
					promise.Finish(e);
					return true;
				}
				if (finished) promise.Finish(null);
				return finished;
			});
			return new UniTask(promise);
		}
	}

	// Used by the compiler for `async UniTask` methods. The first await that has to wait boxes the state machine
	// once; both copies of the builder share the Promise, which keeps the boxed MoveNext.
	public struct AsyncUniTaskMethodBuilder
	{
		private Promise _promise;

		public static AsyncUniTaskMethodBuilder Create() => default;

		public UniTask Task
		{
			get
			{
				if (_promise != null) _promise.Shown = true;
				return new UniTask(_promise);
			}
		}

		public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
			=> stateMachine.MoveNext();

		public void SetStateMachine(IAsyncStateMachine stateMachine)
		{
		}

		public void SetResult() => _promise?.Finish(null);

		public void SetException(Exception exception) => (_promise ??= new Promise()).Finish(exception);

		public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
			=> awaiter.OnCompleted(Box(ref stateMachine));

		public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
			=> awaiter.UnsafeOnCompleted(Box(ref stateMachine));

		private Action Box<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
		{
			_promise ??= new Promise();
			return _promise.Move ??= ((IAsyncStateMachine)stateMachine).MoveNext;
		}
	}
}

namespace Cysharp.Threading.Tasks.Triggers
{
	// src only imports this namespace; here it holds the queues that GameLoop's phases trigger.
	internal static class PlayerLoop
	{
		private static readonly List<Func<bool>>[] Queues = new List<Func<bool>>[3];

		static PlayerLoop()
		{
			Reset();
			GameLoop.OnFixedUpdate += () => Run(PlayerLoopTiming.FixedUpdate);
			GameLoop.OnUpdate += () => Run(PlayerLoopTiming.Update);
			GameLoop.OnLateUpdate += () => Run(PlayerLoopTiming.PostLateUpdate);
			GameLoop.OnClear += Reset;
		}

		private static void Reset()
		{
			for (int i = 0; i < Queues.Length; i++) Queues[i] = new List<Func<bool>>();
		}

		internal static void Add(PlayerLoopTiming timing, Func<bool> step) => Queues[(int)timing].Add(step);

		// Steps each waiter queued before this run, keeping the unfinished ones in order; waiters added meanwhile
		// wait for the next run.
		private static void Run(PlayerLoopTiming timing)
		{
			List<Func<bool>> queue = Queues[(int)timing];
			int count = queue.Count, kept = 0;
			for (int i = 0; i < count; i++)
			{
				Func<bool> step = queue[i];
				bool finished = true;
				try
				{
					finished = step();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				if (!finished) queue[kept++] = step;
			}
			queue.RemoveRange(kept, count - kept);
		}
	}
}
