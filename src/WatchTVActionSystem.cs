using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Walks the character to the TV, sits down for the armchair's clip and watches films, changing the
/// channel now and then, or plays games once a Console is owned, until the next sequence comes; then
/// the TV goes off and the character stands up. The time watched over all days is saved and gives
/// the tv_addict achievement.
/// </summary>
public class WatchTVActionSystem : ActionSystem, IActionExecutable, ISave, ILoad
{
	[SerializeField] private ActionPlacesParent _tvPlace;
	[SerializeField] private float _tvAddictTime = 3600f;

	/// <summary>
	/// Clip lengths by armchair: 0 the floor, 1 the blue armchair, 2 the red one.
	/// </summary>
	private float[] _sitDownDurations;
	private float[] _standUpDurations;
	private float[] _clickDurations;
	private float[] _gamepadShowDurations;
	private float[] _gamepadHideDurations;

	private TvActivityTypes _tvActivity;
	private bool _isSitting;
	private float _tvTimer;
	private CancellationTokenSource _cancellationTokenSource;

	public event Action OnSitDown;
	public event Action OnStandUp;
	public event Action OnClick;
	public event Action OnWatchIdle;
	public event Action OnGamepadShow;
	public event Action OnGamepadHide;
	public event Action OnGamepadIdle;
	public event Action OnGetAchivement;

	/// <summary>
	/// The armchair level chosen on the way to the TV, -1 for the floor; kept for the rest of that
	/// watch, since WatchTvAnimationMixer plays the stand-up of the seat it sat down on.
	/// </summary>
	public int ArmchairLevel { get; private set; } = -1;

	/// <summary>
	/// Armchair level -1 (none, the floor) gives 0, as WatchTvAnimationMixer picks its clips.
	/// </summary>
	private int ArmchairIndex => ArmchairLevel + 1;

	private int TvLevel => FurnitureManager.Instance.GetItemsLevel(EHomeItem.TV);

	public async void Execute()
	{
		HideObjectsForAnimations.Instance.ShowTable(true);
		IsInterrupted = false;
		EndAnimationTime = 0f;
		_cancellationTokenSource = new CancellationTokenSource();
		await ActivateTvSequence(_cancellationTokenSource.Token);
	}

	private async UniTask ActivateTvSequence(CancellationToken token)
	{
		_tvActivity = FurnitureManager.Instance.HasItem(EHomeItem.Console) ? TvActivityTypes.playGames : TvActivityTypes.watchTV;
		ArmchairLevel = FurnitureManager.Instance.GetItemsLevel(EHomeItem.Armchair);

		await CharacterMovement.Instance.MoveToAsync(TilemapPathfinding.Instance.WorldToGrid(_tvPlace.GetActiveActionPlace().ActionPosition), token);
		if (token.IsCancellationRequested) return;

		IsInProgress = true;
		_isSitting = true;
		EndAnimationTime = _standUpDurations[ArmchairIndex];
		IsInUnbreakableAnimationState = true;
		OnSitDown?.Invoke();
		await WaitWithTimerAsyncWithInterrupt(_sitDownDurations[ArmchairIndex], token: token);
		IsInUnbreakableAnimationState = false;
		if (token.IsCancellationRequested) return;

		if (_tvActivity == TvActivityTypes.playGames)
		{
			await PlayGames(token);
		}
		else
		{
			await WatchFilms(token);
		}
	}

	private async UniTask WatchFilms(CancellationToken token)
	{
		Vector2 range = GameItemsDatabase.Instance.GetActionFreshConfig().RangeTvChannelChangeTime;
		TvController.Instance.ShowFilm(TvLevel);

		while (!token.IsCancellationRequested)
		{
			OnWatchIdle?.Invoke();
			await WaitWithTimerAsyncWithInterrupt(Random.Range(range.x, range.y), "Watching TV", UpdateTvTimer, token);
			if (token.IsCancellationRequested) return;

			// The click clip calls ChannelChanger, which puts the next film on.
			OnClick?.Invoke();
			TvController.Instance.ChangeChannel(TvLevel);
			await WaitWithTimerAsyncWithInterrupt(_clickDurations[ArmchairIndex], "Changing TV channel", UpdateTvTimer, token);
		}
	}

	private async UniTask PlayGames(CancellationToken token)
	{
		EndAnimationTime += _gamepadHideDurations[ArmchairIndex];
		TvController.Instance.ShowGame(TvLevel, FurnitureManager.Instance.GetItemsLevel(EHomeItem.Console));
		OnGamepadShow?.Invoke();
		await WaitWithTimerAsyncWithInterrupt(_gamepadShowDurations[ArmchairIndex], token: token);
		if (token.IsCancellationRequested) return;

		OnGamepadIdle?.Invoke();
		// Plays on until the sequence ends.
		await WaitWithTimerAsyncWithInterrupt(float.MaxValue, "Playing games", UpdateTvTimer, token);
	}

	private void UpdateTvTimer(float time)
	{
		// Raised once, when the time watched over all days reaches _tvAddictTime.
		if (_tvTimer < _tvAddictTime && _tvTimer + time >= _tvAddictTime)
		{
			OnGetAchivement?.Invoke();
		}
		_tvTimer += time;
	}

	/// <summary>
	/// ChannelChanger calls this once it has put a film on.
	/// </summary>
	public void ChangeChannel()
	{
		_tvActivity = TvActivityTypes.watchTV;
	}

	private async UniTask StandUp()
	{
		if (!_isSitting) return;

		_cancellationTokenSource.Cancel();
		if (_tvActivity == TvActivityTypes.playGames)
		{
			OnGamepadHide?.Invoke();
			await WaitForSecondsAsync(_gamepadHideDurations[ArmchairIndex]);
			// An interrupt during the hide has already stood the character up.
			if (!_isSitting) return;
		}

		TurnOffAndStandUp();
		await WaitForSecondsAsync(_standUpDurations[ArmchairIndex]);
	}

	private void TurnOffAndStandUp()
	{
		_isSitting = false;
		TvController.Instance.TurnOff();
		OnStandUp?.Invoke();
	}

	public override UniTask PlayAnimationEnd() => StandUp();

	public override UniTask PlayEndAnimationIfInterrupted() => StandUp();

	/// <summary>
	/// Called away with no end animation played, the character stands up at once.
	/// </summary>
	public override void Interrupt()
	{
		base.Interrupt();
		_cancellationTokenSource?.Cancel();
		if (_isSitting)
		{
			TurnOffAndStandUp();
		}
	}

	/// <summary>
	/// TV takes its share of the day plus what work left unused, so free time keeps its own share and
	/// loses nothing. With no work at all this is the third of the day ActionController gives TV when
	/// the character is too tired: a 600 s day with both parts 6 gives 100 + 100 = 200 s.
	/// </summary>
	public void UpdateWatchTvTime(float workDuration, float baseWorkTimeForDay, out float anyTime)
	{
		float dayLength = GameItemsDatabase.Instance.GetTimeConfig().DayLengthInRealSeconds;
		int baseWatchTvPart = GameItemsDatabase.Instance.GetActionFreshConfig().BaseWatchTVPart;
		Duration = dayLength / baseWatchTvPart + baseWorkTimeForDay - workDuration;
		anyTime = 0f;
	}

	public void SetAnimationDurations(
		float startFloor, float endFloor, float clickFloor, float gamepadShowFloor, float gamepadHideFloor,
		float startBlueArmchair, float endBlueArmchair, float clickBlueArmchair, float gamepadShowBlueArmchair, float gamepadHideBlueArmchair,
		float startRedArmchair, float endRedArmchair, float clickRedArmchair, float gamepadShowRedArmchair, float gamepadHideRedArmchair)
	{
		_sitDownDurations = new[] { startFloor, startBlueArmchair, startRedArmchair };
		_standUpDurations = new[] { endFloor, endBlueArmchair, endRedArmchair };
		_clickDurations = new[] { clickFloor, clickBlueArmchair, clickRedArmchair };
		_gamepadShowDurations = new[] { gamepadShowFloor, gamepadShowBlueArmchair, gamepadShowRedArmchair };
		_gamepadHideDurations = new[] { gamepadHideFloor, gamepadHideBlueArmchair, gamepadHideRedArmchair };
	}

	public void Save()
	{
		SaveSystem.Data.tvTimer = _tvTimer;
	}

	public void Load()
	{
		_tvTimer = SaveSystem.Data.tvTimer;
	}
}
