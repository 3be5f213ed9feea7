/*
 * Cycles the music genre with two arrow buttons over the names of MusicGenreSoundId, under its own
 * PlayerPrefs key. Each choice goes to SoundManager and the label shows its localized name. The
 * label updates at Init and on each click only, not on a language change.
 */
using System;
using Assets.SimpleLocalization.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class TrackSwitcher : PannelUiController
{
    [SerializeField] private Button _leftButton;
    [SerializeField] private Button _rightButton;
    [SerializeField] private TextMeshProUGUI _playlistNameTMP;

    private string[] _tracks;
    private int _currentIndex;
    private const string _trackIndexKey = "CurrentTrackIndex";

    public override void Init()
    {
        _tracks = Enum.GetNames(typeof(MusicGenreSoundId));
        var id = Array.IndexOf(_tracks, SoundManager.Instance.GenreIdString);
        // A stored index takes priority. Otherwise the current genre's position is used, which is
        // -1 when GenreIdString matches no name.
        _currentIndex = PlayerPrefs.GetInt(_trackIndexKey, id);

        _leftButton.onClick.AddListener(OnLeftClicked);
        _rightButton.onClick.AddListener(OnRightClicked);
        
        ChangePlaylist(_currentIndex);
        UpdatePlaylistText();
    }

    private void OnDestroy()
    {
        _leftButton.onClick.RemoveListener(OnLeftClicked);
        _rightButton.onClick.RemoveListener(OnRightClicked);
    }

    private void OnLeftClicked()
    {
        _currentIndex = (_currentIndex - 1 + _tracks.Length) % _tracks.Length;
        ChangePlaylist(_currentIndex);
        UpdatePlaylistText();
    }

    private void OnRightClicked()
    {
        // The modulo wraps past the last entry back to 0: with 3 names, index 2 becomes 0.
        _currentIndex = (_currentIndex + 1) % _tracks.Length;
        ChangePlaylist(_currentIndex);
        UpdatePlaylistText();
    }

    private void ChangePlaylist(int id)
    {
        if (id < 0)
            id = 0;
        
        PlayerPrefs.SetInt(_trackIndexKey, id);
        PlayerPrefs.Save();
        SoundManager.Instance.ChangeGenreAmbient((MusicGenreSoundId)id);
    }

    private void UpdatePlaylistText()
    {
        // Writes 0 back into _currentIndex, so a -1 never indexes _tracks and the next click
        // starts from 0.
        if (_currentIndex < 0)
            _currentIndex = 0;
        _playlistNameTMP.text = LocalizationManager.Localize(_tracks[_currentIndex]);
    }
}
