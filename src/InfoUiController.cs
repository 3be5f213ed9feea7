/*
 * Switches between two panels, the base stats and the statistics, using two tab buttons. Init
 * initialises both panels, caches the buttons' RectTransforms, wires the clicks and opens the info
 * panel. Each switch shows one panel and hides the other. The button of the shown panel slides to
 * its hide marker and the other button slides to its show marker. Load forwards to the statistics
 * panel, and Save has no body.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class InfoUiController : PannelUiController, ISave, ILoad {
    [Header("info")]
    [SerializeField] private BaseInfoController _info;
    [SerializeField] private Button             _infoButton;
    [SerializeField] private RectTransform      _infoButtonHidePosition;
    [SerializeField] private RectTransform      _infoButtonShowPosition;

    [Header("statistic")]
    [SerializeField] private StatisticController _statistic;
    [SerializeField] private Button              _statisticButton;
    [SerializeField] private RectTransform       _statisticButtonHidePosition;
    [SerializeField] private RectTransform       _statisticButtonShowPosition;

    [SerializeField] private float _animationDuration = 0.3f;

    private RectTransform _infoButtonRectTransform;
    private RectTransform _statisticButtonRectTransform;

    public override void Init() {
        base.Init();

        _info.Init();
        _statistic.Init();

        // Cached here because every switch tweens them. This must happen before the ShowInfoPanel
        // call below.
        _infoButtonRectTransform      = _infoButton.GetComponent<RectTransform>();
        _statisticButtonRectTransform = _statisticButton.GetComponent<RectTransform>();

        _infoButton.onClick.AddListener(ShowInfoPanel);
        _statisticButton.onClick.AddListener(ShowStatisticPanel);

        // Opens on the info panel, with the statistics button slid into view.
        ShowInfoPanel();
    }

    private void OnDestroy() {
        _infoButton.onClick.RemoveListener(ShowInfoPanel);
        _statisticButton.onClick.RemoveListener(ShowStatisticPanel);
    }

    /// <summary>
    /// Refreshes the statistics on every enable, so counts reflect changes made while the object
    /// was inactive.
    /// </summary>
    private void OnEnable() {
        _statistic.UpdateBoughtItems();
        _statistic.UpdateOpenedMiniatures();
        _statistic.FinishedMiniatureHandler();
    }

    private void ShowInfoPanel() {
        _info.Show();
        // Reads the marker's anchoredPosition at the moment of the switch, so moving a marker
        // changes the target on the next click.
        _infoButtonRectTransform.DOAnchorPos(_infoButtonHidePosition.anchoredPosition, _animationDuration)
                                .SetEase(Ease.InOutSine);

        _statistic.Hide();
        _statisticButtonRectTransform.DOAnchorPos(_statisticButtonShowPosition.anchoredPosition,
                                                  _animationDuration)
                                     .SetEase(Ease.InOutSine);
    }

    private void ShowStatisticPanel() {
        _statistic.Show();
        _statisticButtonRectTransform.DOAnchorPos(_statisticButtonHidePosition.anchoredPosition, _animationDuration)
                                     .SetEase(Ease.InOutSine);

        _info.Hide();
        _infoButtonRectTransform.DOAnchorPos(_infoButtonShowPosition.anchoredPosition,
                                             _animationDuration)
                                .SetEase(Ease.InOutSine);
    }

    public void Load() {
        _statistic.Load();
    }

    public void Save()
    {
        
    }
}
