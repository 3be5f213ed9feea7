/*
 * Scene-wide access point that sends TV commands to one of three screen objects, chosen by the
 * owned TV level. Levels 0, 1 and 2 map to the first, second and third TvShow; any other level
 * does nothing. TurnOff is the only command that affects all three screens at once. It also
 * exposes a configurable range vector.
 */
using UnityEngine;

public class TvController : MonoBehaviour
{
 
    /// <summary>
    /// Assigned in Awake, so callers such as ChannelChanger must run after this object has
    /// awakened. The last instance to awaken wins.
    /// </summary>
    public static TvController Instance;

    [Header("Config")]
    [SerializeField] private Vector2 _range = new Vector2(5, 15);

    [SerializeField] private TvShow _tvShow_1;
    [SerializeField] private TvShow _tvShow_2;
    [SerializeField] private TvShow _tvShow_3;

    public Vector2 Range => _range;

    private void Awake()
    {
        Instance = this;

    }
    public void ShowFilm(int currentTv) 
    {
        switch (currentTv)
        {
            case 0:
                _tvShow_1.ShowFilm();
                break;

            case 1:
                _tvShow_2.ShowFilm();
                break;

            case 2:
                _tvShow_3.ShowFilm();
                break;

        }
    }
    /// <summary>
    /// The console level is passed to TvShow.ShowGame as its maximum game index.
    /// </summary>
    public void ShowGame(int currentTv, int currentconsole) 
    {
        switch (currentTv)
        {
            case 0:
                _tvShow_1.ShowGame(currentconsole);
                break;

            case 1:
                _tvShow_2.ShowGame(currentconsole);
                break;

            case 2:
                _tvShow_3.ShowGame(currentconsole);
                break;

        }
    }
    public void ChangeChannel(int currentTv)
    {
        switch (currentTv)
        {
            case 0:
                _tvShow_1.ChangeChannel();
                break;

            case 1:
                _tvShow_2.ChangeChannel();
                break;

            case 2:
                _tvShow_3.ChangeChannel();
                break;

        }
    }

    /// <summary>
    /// All three screens are turned off, not just the active one, so no other model keeps playing.
    /// </summary>
    public void TurnOff()
    {
        _tvShow_1.TurnOff();
        _tvShow_2.TurnOff();
        _tvShow_3.TurnOff();
    }
}
