/*
 * Drives one television screen. It plays a film, game or channel-change animation on its Animator,
 * and keeps an FMOD loop sound running whose TVMode label follows what is shown. Films and games
 * are picked at random while avoiding an immediate repeat. The FMOD instance is created in Awake
 * and released in OnDestroy. TurnOff resets the animator, clears the screen sprite, fades the
 * sound out and turns the light off.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class TvShow : MonoBehaviour
{
    /// <summary>
    /// Animator state hashes are computed once. The film constants are numbered from 0 while the
    /// state names are numbered from 1.
    /// </summary>
    private readonly int FILM_0 = Animator.StringToHash("Film_1");
    private readonly int FILM_1 = Animator.StringToHash("Film_2");
    private readonly int FILM_2 = Animator.StringToHash("Film_3");
    private readonly int FILM_3 = Animator.StringToHash("Film_4");
    private readonly int CHANGE_CHANNEL = Animator.StringToHash("Change_channel");
    private readonly int GAME_0 = Animator.StringToHash("Game_1");
    private readonly int GAME_1 = Animator.StringToHash("Game_2");
    private readonly int GAME_2 = Animator.StringToHash("Game_3");

    [SerializeField] private Animator _animator;
    [SerializeField] private SpriteRenderer _screen;
    [SerializeField] private GameObject _light;

    private const int MAX_FILM_INDEX = 3;
    /// <summary>
    /// Last film and game played. They start at -1 so the first pick is never treated as a repeat.
    /// </summary>
    private int _filmIndex = -1;
    private int _gameIndex = -1;

    private EventInstance _tvLoopAnimation;
    private string _tvModeParameterFmod;
    private void Awake()
    {
        _tvLoopAnimation = RuntimeManager.CreateInstance("event:/An_Tv");
    }

    private void OnDestroy()
    {
        _tvLoopAnimation.stop(STOP_MODE.IMMEDIATE);
        _tvLoopAnimation.release();
    }

    private void Update()
    {
        // The label is pushed every frame, so a mode change takes effect on the running loop
        // sound.
        _tvLoopAnimation.setParameterByNameWithLabel("TVMode", _tvModeParameterFmod ?? "");
    }

    private void PlayAnimation(int hash)
    {
        // Plays on layer 0 from normalized time 0, so the state restarts even if it is already
        // playing.
        _animator.Play(hash, 0, 0f);
        _tvLoopAnimation.start();     
    }


    public void ShowFilm()
    {
        _tvModeParameterFmod = "Tv";

        // Random.Range with ints excludes the upper bound, so this picks from 0 to 3 inclusive.
        int newFilmIndex = UnityEngine.Random.Range(0, MAX_FILM_INDEX+1);

        // A repeat is moved forward by one and wraps around. For example, if the last film was 3
        // and 3 is picked again, it becomes 4, which wraps to 0.
        if (newFilmIndex == _filmIndex) 
        {
            newFilmIndex += 1;
            if (newFilmIndex > MAX_FILM_INDEX) newFilmIndex = 0;
        }

        _filmIndex = newFilmIndex;

        switch (newFilmIndex)
        {
            case 0:
                PlayAnimation(FILM_0);
                break;
            case 1:
                PlayAnimation(FILM_1);
                break;
            case 2:
                PlayAnimation(FILM_2);
                break;
            case 3:
                PlayAnimation(FILM_3);
                break;
        }

        _light.SetActive(true);
    }

    public void ShowGame(int maxLevel)
    {
        _tvModeParameterFmod = "Game";

        // This picks from 0 to maxLevel inclusive. When maxLevel is 0 the only game is 0, so the
        // repeat shift is skipped.
        int newGameIndex = UnityEngine.Random.Range(0, maxLevel + 1);

        if (newGameIndex == _gameIndex && maxLevel!= 0)
        {
            newGameIndex += 1;
            if (newGameIndex > maxLevel) newGameIndex = 0;
        }

        _gameIndex = newGameIndex;

        switch (newGameIndex)
        {
            case 0:
                PlayAnimation(GAME_0);
                break;
            case 1:
                PlayAnimation(GAME_1);
                break;
            case 2:
                PlayAnimation(GAME_2);
                break;
        }

        _light.SetActive(true);
    }
    public void ChangeChannel()
    {
        PlayAnimation(CHANGE_CHANNEL);
    }

    public void TurnOff()
    {
        // Rebind resets the Animator to its default pose, so no film or game frame stays on
        // screen.
        _animator.Rebind();
        _screen.sprite = null;
        // ALLOWFADEOUT lets the loop sound fade out, unlike the immediate stop in OnDestroy.
        _tvLoopAnimation.stop(STOP_MODE.ALLOWFADEOUT);
        _light.SetActive(false);
    }
}
