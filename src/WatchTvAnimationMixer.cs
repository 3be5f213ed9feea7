/*
 * Plays the seven TV-watching clips, which are sit down, stand up, click, watch idle, and gamepad
 * show, idle and hide. Each method chooses among three seat variants by reading ArmchairLevel from
 * the WatchTV action system at call time: -1 floor, 0 blue chair, 1 red chair. Any other value
 * logs an error and leaves the animator unchanged. Every clip restarts from normalized time 0 on
 * layer 0. Adding a seat needs seven new hashes and a new case in each of the seven switches.
 */
using UnityEngine;

public class WatchTvAnimationMixer : MonoBehaviour
{
  public static WatchTvAnimationMixer Instance;

  [SerializeField] private Animator _animator;
  
  /// <summary>
  /// Floor variants, used when ArmchairLevel is -1. Each hash must match an Animator state name
  /// exactly.
  /// </summary>
  private readonly int START_FLOOR = Animator.StringToHash("Player_tv_start_floor");
  private readonly int END_FLOOR = Animator.StringToHash("Player_tv_end_floor");
  private readonly int CLICK_FLOOR = Animator.StringToHash("Player_tv_click_floor");
  private readonly int WATCH_IDLE_FLOOR = Animator.StringToHash("Player_tv_watch_idle_floor");
  private readonly int GAMEPAD_SHOW_FLOOR = Animator.StringToHash("Player_tv_gamepad_show_floor");
  private readonly int GAMEPAD_IDLE_FLOOR = Animator.StringToHash("Player_tv_gamepad_idle_floor");
  private readonly int GAMEPAD_HIDE_FLOOR = Animator.StringToHash("Player_tv_gamepad_hide_floor");
  
  /// <summary>
  /// Blue chair variants, used when ArmchairLevel is 0.
  /// </summary>
  private readonly int START_CHAIR_BLUE = Animator.StringToHash("Player_tv_start_chair_blue");
  private readonly int END_CHAIR_BLUE = Animator.StringToHash("Player_tv_end_chair_blue");
  private readonly int CLICK_CHAIR_BLUE = Animator.StringToHash("Player_tv_click_chair_blue");
  private readonly int WATCH_IDLE_CHAIR_BLUE = Animator.StringToHash("Player_tv_watch_idle_chair_blue");
  private readonly int GAMEPAD_SHOW_CHAIR_BLUE = Animator.StringToHash("Player_tv_gamepad_show_chair_blue");
  private readonly int GAMEPAD_IDLE_CHAIR_BLUE = Animator.StringToHash("Player_tv_gamepad_idle_chair_blue");
  private readonly int GAMEPAD_HIDE_CHAIR_BLUE = Animator.StringToHash("Player_tv_gamepad_hide_chair_blue");
  
  /// <summary>
  /// Red chair variants, used when ArmchairLevel is 1.
  /// </summary>
  private readonly int START_CHAIR_RED = Animator.StringToHash("Player_tv_start_chair_red");
  private readonly int END_CHAIR_RED = Animator.StringToHash("Player_tv_end_chair_red");
  private readonly int CLICK_CHAIR_RED = Animator.StringToHash("Player_tv_click_chair_red");
  private readonly int WATCH_IDLE_CHAIR_RED = Animator.StringToHash("Player_tv_watch_idle_chair_red");
  private readonly int GAMEPAD_SHOW_CHAIR_RED = Animator.StringToHash("Player_tv_gamepad_show_chair_red");
  private readonly int GAMEPAD_IDLE_CHAIR_RED = Animator.StringToHash("Player_tv_gamepad_idle_chair_red");
  private readonly int GAMEPAD_HIDE_CHAIR_RED = Animator.StringToHash("Player_tv_gamepad_hide_chair_red");
  
  private void Awake()
  {
    Instance = this;
  }

  /// <summary>
  /// Example: with ArmchairLevel 0, this plays Player_tv_start_chair_blue from its start.
  /// </summary>
  public void PlaySitDown()
  {
    switch (ActionController.Instance.WatchTVActionSystem.ArmchairLevel)
    {
      case -1:
        _animator.Play(START_FLOOR, 0, 0f);
        break;
      case 0:
        _animator.Play(START_CHAIR_BLUE, 0, 0f);
        break;
      case 1:
        _animator.Play(START_CHAIR_RED, 0, 0f);
        break;
      default:
        Debug.LogError("Cant play animation sit tv");
        break;
    }
  }
  
  /// <summary>
  /// Uses the level kept since sit-down, so the stand-up clip starts from the same seat.
  /// </summary>
  public void PlayStandUp()
  {
    switch (ActionController.Instance.WatchTVActionSystem.ArmchairLevel)
    {
      case -1:
        _animator.Play(END_FLOOR, 0, 0f);
        break;
      case 0:
        _animator.Play(END_CHAIR_BLUE, 0, 0f);
        break;
      case 1:
        _animator.Play(END_CHAIR_RED, 0, 0f);
        break;
      default:
        Debug.LogError("Cant play animation end tv");
        break;
    }
  }
  
  /// <summary>
  /// Reads the level again on each call. A level changed between sit-down and click switches which
  /// seat's clip plays.
  /// </summary>
  public void PlayClick()
  {
    switch (ActionController.Instance.WatchTVActionSystem.ArmchairLevel)
    {
      case -1:
        _animator.Play(CLICK_FLOOR, 0, 0f);
        break;
      case 0:
        _animator.Play(CLICK_CHAIR_BLUE, 0, 0f);
        break;
      case 1:
        _animator.Play(CLICK_CHAIR_RED, 0, 0f);
        break;
      default:
        Debug.LogError("Cant play animation CLICK tv");
        break;
    }
  }
  
  /// <summary>
  /// The watch idle state restarts from 0 on each call, even when that state is already playing.
  /// </summary>
  public void PlayWatchIdle()
  {
    switch (ActionController.Instance.WatchTVActionSystem.ArmchairLevel)
    {
      case -1:
        _animator.Play(WATCH_IDLE_FLOOR, 0, 0f);
        break;
      case 0:
        _animator.Play(WATCH_IDLE_CHAIR_BLUE, 0, 0f);
        break;
      case 1:
        _animator.Play(WATCH_IDLE_CHAIR_RED, 0, 0f);
        break;
      default:
        Debug.LogError("Cant play animation WATCH_IDLE tv");
        break;
    }
  }
  
  /// <summary>
  /// Show, hide and idle are separate calls. Their order comes from the caller, since this class
  /// keeps no state between them.
  /// </summary>
  public void PlayGamepadShow()
  {
    switch (ActionController.Instance.WatchTVActionSystem.ArmchairLevel)
    {
      case -1:
        _animator.Play(GAMEPAD_SHOW_FLOOR, 0, 0f);
        break;
      case 0:
        _animator.Play(GAMEPAD_SHOW_CHAIR_BLUE, 0, 0f);
        break;
      case 1:
        _animator.Play(GAMEPAD_SHOW_CHAIR_RED, 0, 0f);
        break;
      default:
        Debug.LogError("Cant play animation GAMEPAD_SHOW tv");
        break;
    }
  }
  
  public void PlayGamepadHide()
  {
    switch (ActionController.Instance.WatchTVActionSystem.ArmchairLevel)
    {
      case -1:
        _animator.Play(GAMEPAD_HIDE_FLOOR, 0, 0f);
        break;
      case 0:
        _animator.Play(GAMEPAD_HIDE_CHAIR_BLUE, 0, 0f);
        break;
      case 1:
        _animator.Play(GAMEPAD_HIDE_CHAIR_RED, 0, 0f);
        break;
      default:
        Debug.LogError("Cant play animation GAMEPAD_HIDE tv");
        break;
    }
  }
  
  /// <summary>
  /// Same level mapping as the other methods: -1 floor, 0 blue, 1 red.
  /// </summary>
  public void PlayGamepadIdle()
  {
    switch (ActionController.Instance.WatchTVActionSystem.ArmchairLevel)
    {
      case -1:
        _animator.Play(GAMEPAD_IDLE_FLOOR, 0, 0f);
        break;
      case 0:
        _animator.Play(GAMEPAD_IDLE_CHAIR_BLUE, 0, 0f);
        break;
      case 1:
        _animator.Play(GAMEPAD_IDLE_CHAIR_RED, 0, 0f);
        break;
      default:
        Debug.LogError("Cant play animation GAMEPAD_IDLE tv");
        break;
    }
  }
}
