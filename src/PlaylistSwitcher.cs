/*
 * Cycles the music genre with two arrow buttons over the names of MusicGenreSoundId. Each choice
 * is applied to SoundManager and its index is saved in PlayerPrefs. The label shows the localized
 * genre name and refreshes again when the language changes.
 */
using System;
using Assets.SimpleLocalization.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PlaylistSwitcher : PannelUiController
{
    [SerializeField] private Button _leftButton;
    [SerializeField] private Button _rightButton;
    [SerializeField] private TextMeshProUGUI _playlistNameTMP;

    private string[] _playlists;
    private int _currentIndex;
    private const string _playlistIndexKey = "CurrentPlaylistIndex";

    public override void Init()
    {
        _playlists = Enum.GetNames(typeof(MusicGenreSoundId));
        var id = Array.IndexOf(_playlists, SoundManager.Instance.GenreIdString);
        // A stored index takes priority over the current genre's position. That position is -1
        // when GenreIdString matches no name.
        _currentIndex = PlayerPrefs.GetInt(_playlistIndexKey, id);

        _leftButton.onClick.AddListener(OnLeftClicked);
        _rightButton.onClick.AddListener(OnRightClicked);

        ChangePlaylist(_currentIndex);
        UpdatePlaylistText();
        LocalizationManager.OnLocalizationChanged += UpdatePlaylistText;
    }

    private void OnDestroy()
    {
        _leftButton.onClick.RemoveListener(OnLeftClicked);
        _rightButton.onClick.RemoveListener(OnRightClicked);
        LocalizationManager.OnLocalizationChanged -= UpdatePlaylistText;
    }

    private void OnLeftClicked()
    {
        // Adding the length before the modulo wraps left from the first entry: with 3 names, index
        // 0 becomes (0 - 1 + 3) % 3 = 2.
        _currentIndex = (_currentIndex - 1 + _playlists.Length) % _playlists.Length;
        ChangePlaylist(_currentIndex);
        UpdatePlaylistText();
    }

    private void OnRightClicked()
    {
        _currentIndex = (_currentIndex + 1) % _playlists.Length;
        ChangePlaylist(_currentIndex);
        UpdatePlaylistText();
    }

    private void ChangePlaylist(int id)
    {
        // Clamps a -1 lookup result to 0 before saving. The index is then cast straight to an enum
        // value.
        if (id < 0)
            id = 0;

        PlayerPrefs.SetInt(_playlistIndexKey, id);
        PlayerPrefs.Save();

        SoundManager.Instance.ChangeGenreAmbient((MusicGenreSoundId)id);
    }

    private void UpdatePlaylistText()
    {
        // Writes the clamp back into _currentIndex, so the next arrow click starts from 0.
        if (_currentIndex < 0)
            _currentIndex = 0;

        _playlistNameTMP.text = LocalizationManager.Localize(_playlists[_currentIndex]);
    }
}
