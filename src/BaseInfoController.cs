/*
 * Keeps a stats panel in step with game systems: money and clock text, plus three percentage
 * sliders for freshness, creativity and the current miniature's progress. Init first runs each
 * child initer. It then works out the creativity and freshness maxima that the handlers divide by,
 * subscribes four handlers to service events and pushes the current creativity once. OnDestroy
 * removes the same four handlers. Work progress is polled every physics step. Show and Hide fade
 * the main canvas group, and HideStatsAfterFinal zeroes a separate one at once.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class BaseInfoController : PannelUiController {
    [SerializeField] private TextMeshProUGUI _moneyText;
    [SerializeField] private TextMeshProUGUI _timeText;
    [SerializeField] private BaseInfoSliderController _freshSliderController;
    [SerializeField] private BaseInfoSliderController _creativitSliderController;
    [SerializeField] private BaseInfoSliderController _currentWorkSliderController;
    [SerializeField] private CanvasGroup              _canvasGroup;
    [SerializeField] private UiIniter[]               _initers;
    [SerializeField] private CanvasGroup              _finalCanvasGroup;

    [SerializeField] private float _showAnimationDuration = 0.5f;

    private PaintingMiniature CurrentMiniatureAtWork => MiniaturePaintSystem.Instance.CurrentMiniatureAtWork;

    private int   _maxCreativity;
    private float _maxFresh;

    public override void Init() {
        base.Init();

        foreach (var initer in _initers) {
            initer.Init();
        }

        // The creativity ceiling is the furniture maximum plus shelf capacity. For example, 20 + 5
        // gives 25, so a creativity of 10 fills the slider to floor(10 / 25 * 100) = 40.
        _maxCreativity =  FurnitureManager.Instance.GetMaxCreativity();
        _maxCreativity += MiniatureSaveSystem.Instance.ShelfCapacity;
        // Freshness is measured against MaxFreshOverLimit minus one. A limit of 101 gives a
        // maximum of 100, so a freshness of 50 shows as 50%.
        _maxFresh      =  GameItemsDatabase.Instance.GetActionFreshConfig().MaxFreshOverLimit - 1;

        MoneyService.Instance.OnMoneyChanged                += MoneyChangedHandler;
        GameTimeSystem.Instance.OnTimeChanged               += TimeChangedHandler;
        PlayerStatsSystem.Instance.OnChangeCreativity       += ChangeCreativityHandler;
        FreshSystem.Instance.OnChangeFresh                  += ChangeFreshHandler;
        // Fills the creativity slider right away, so it shows a value before any change event
        // arrives.
        ChangeCreativityHandler(PlayerStatsSystem.Instance.OverallCreativity);
    }

    private void OnDestroy() {
        MoneyService.Instance.OnMoneyChanged                -= MoneyChangedHandler;
        GameTimeSystem.Instance.OnTimeChanged               -= TimeChangedHandler;
        PlayerStatsSystem.Instance.OnChangeCreativity       -= ChangeCreativityHandler;
        FreshSystem.Instance.OnChangeFresh                  -= ChangeFreshHandler;
    }

    /// <summary>
    /// Polled every physics step because no progress event is subscribed. The slider drops to 0
    /// whenever no miniature is at work.
    /// </summary>
    private void FixedUpdate() {
        ShowMiniatureReadyProcent();
    }

    private void ChangeFreshHandler(float currentFresh) {
        _freshSliderController.SetValue(Mathf.FloorToInt(currentFresh / _maxFresh * 100));
    }

    private void ShowMiniatureReadyProcent() {
        if (CurrentMiniatureAtWork == null) {
            _currentWorkSliderController.SetValue(0);
            return;
        }

        _currentWorkSliderController.SetValue(Mathf.FloorToInt(CurrentMiniatureAtWork.ReadyPercent));
    }

    private void ChangeCreativityHandler(int creativity) {
        // The float cast prevents integer division. In integers, 10 / 25 would be 0 before the *
        // 100.
        int creativityPercent = Mathf.FloorToInt((float)creativity / _maxCreativity * 100);
        _creativitSliderController.SetValue(creativityPercent);
    }

    private void MoneyChangedHandler(int value) {
        // The dollar sign is literal text, so 250 displays as "$250".
        _moneyText.text = $"${value}";
    }

    private void TimeChangedHandler(string time) {
        _timeText.text = time;
    }

    public void Show() {
        // Raycast blocking switches at once while the fade animates, so the panel takes clicks as
        // soon as it starts appearing.
        _canvasGroup.DOFade(1, _showAnimationDuration);
        _canvasGroup.blocksRaycasts = true;
    }

    public void Hide() {
        _canvasGroup.DOFade(0, _showAnimationDuration);
        _canvasGroup.blocksRaycasts = false;
    }

    public void HideStatsAfterFinal() {
        _finalCanvasGroup.alpha = 0;
    }
}
