/*
 * Plays the chips, coffee, reading and smoking clips on layer 0 of one Animator, and forwards
 * sound requests either to SoundManager or to FMOD one-shot events. Each activity pairs a
 * configured count with a running countdown that Start loads, and its Play method uses that
 * countdown to choose between the main clip and the interrupt clip. Awake publishes the component
 * through the static Instance, so the copy that wakes last is the one other code reaches. Every
 * animator call restarts its state from normalized time 0, even when that state is already
 * playing.
 */
using FMODUnity;
using UnityEngine;

public class AnyAnimationMixer : MonoBehaviour
{
  public static AnyAnimationMixer Instance;

  [SerializeField] private Animator _animator;

  private readonly int CHIPS_MAIN = Animator.StringToHash("Chips_idle");
  private readonly int CHIPS_INTERRUPT = Animator.StringToHash("Chips_eat");
  private readonly int COFFE_MAIN = Animator.StringToHash("Coffe_idle");
  private readonly int COFFE_INTERRUPT = Animator.StringToHash("Coffe_drink");
  private readonly int READ_MAIN = Animator.StringToHash("Read_idle");
  private readonly int READ_INTERRUPT = Animator.StringToHash("Read_nextpage");
  private readonly int SMOKE_MAIN = Animator.StringToHash("Smoke_idle");
  private readonly int SMOKE_INTERRUPT = Animator.StringToHash("Smoke_smoke");
  /// <summary>
  /// Number of main-clip plays before an interrupt. With the default 3, calls one to three play the
  /// main clip and the fourth plays the interrupt. A value of zero or less makes every call play
  /// the interrupt.
  /// </summary>
  [SerializeField] private int _chipsCounter = 3;
  [SerializeField] private int _coffeCounter = 3;
  [SerializeField] private int _readCounter = 3;
  [SerializeField] private int _smokeCounter = 3;
  /// <summary>
  /// Countdowns stay at 0 until Start copies the configured counts, so a call made before Start
  /// plays the interrupt first and then reloads.
  /// </summary>
  private int _chipsCurrentCounter = 0;
  private int _coffeCurrentCounter = 0;
  private int _readCurrentCounter = 0;
  private int _smokeCurrentCounter = 0;
  
  private void Awake()
  {
    Instance = this;
  }

  private void Start()
  {
    _chipsCurrentCounter = _chipsCounter;
    _coffeCurrentCounter = _coffeCounter;
    _readCurrentCounter = _readCounter;
    _smokeCurrentCounter = _smokeCounter;
  }

  /// <summary>
  /// Plays the chips interrupt without touching the countdown, so the next PlayChips continues the
  /// cycle where it left off.
  /// </summary>
  public void PlayChipsInterrupt()
  {
    _animator.Play(CHIPS_INTERRUPT, 0, 0f);
  }
  
  public void PlayChips()
  {
    // Trace with a count of 3: at countdowns 3, 2 and 1 each call plays Chips_idle and steps down.
    // At 0 the call plays Chips_eat and reloads 3. Coffee, reading and smoking follow the same
    // pattern.
    if (_chipsCurrentCounter > 0)
    {
      _animator.Play(CHIPS_MAIN, 0, 0f);
      _chipsCurrentCounter--;
    }
    else
    {
      _animator.Play(CHIPS_INTERRUPT, 0, 0f);
      _chipsCurrentCounter = _chipsCounter;
    }
  }

  public void PlayCoffe()
  {
    if (_coffeCurrentCounter > 0)
    {
      _animator.Play(COFFE_MAIN, 0, 0f);
      _coffeCurrentCounter--;
    }
    else
    {
      _animator.Play(COFFE_INTERRUPT, 0, 0f);
      _coffeCurrentCounter = _coffeCounter;
    }
  }

  public void PlayRead()
  {
    if (_readCurrentCounter > 0)
    {
      _animator.Play(READ_MAIN, 0, 0f);
      _readCurrentCounter--;
    }
    else
    {
      _animator.Play(READ_INTERRUPT, 0, 0f);
      _readCurrentCounter = _readCounter;
    }
  }

  public void PlaySmoke()
  {
    if (_smokeCurrentCounter > 0)
    {
      _animator.Play(SMOKE_MAIN, 0, 0f);
      _smokeCurrentCounter--;
    }
    else
    {
      _animator.Play(SMOKE_INTERRUPT, 0, 0f);
      _smokeCurrentCounter = _smokeCounter;
    }
  }

  /// <summary>
  /// These four calls delegate to the SoundManager singleton, which must already exist when they
  /// run.
  /// </summary>
  public void PlaySoundPushUp()
  {
    SoundManager.Instance.StartPushup();
  }

  public void PlaySoundWarmUp()
  {
    SoundManager.Instance.StartWarmup();
  }
  
  public void PlaySoundSleep()
  {
    SoundManager.Instance.StartSleep();
  }
  
  public void PlaySoundPainting()
  {
    SoundManager.Instance.PaintingTableSound();
  }

  /// <summary>
  /// From here on each method fires an FMOD event by path and keeps no handle, so this class cannot
  /// stop the sound.
  /// </summary>
  public void PlaySoundDrippingBrush()
  {
    RuntimeManager.PlayOneShot("event:/An_Driping");
  }
  
  public void PlaySoundSprayPaint()
  {
    RuntimeManager.PlayOneShot("event:/An_Spray_Paint");
  }
  
  public void PlaySoundShakePaint()
  {
    RuntimeManager.PlayOneShot("event:/An_Spray_Shake");
  }

  public void PlaySoundChips()
  {
    RuntimeManager.PlayOneShot("event:/An_Chips");
  }
  
  public void PlaySoundCrying()
  {
    RuntimeManager.PlayOneShot("event:/An_Crying");
  }
  
  public void PlaySoundThrow()
  {
    RuntimeManager.PlayOneShot("event:/An_Finale/An_Throw_Away");
  }
  
  public void PlaySoundThinkCloud()
  {
    RuntimeManager.PlayOneShot("event:/An_Finale/An_Thought");
  }
  
  public void PlaySoundMiniPop()
  {
    RuntimeManager.PlayOneShot("event:/An_Finale/An_Mini_Pop");
  }
  
  public void PlaySoundCaseOpen()
  {
    RuntimeManager.PlayOneShot("event:/An_Finale/An_Open_Case");
  }
  
  public void PlaySoundCharecterWow()
  {
    RuntimeManager.PlayOneShot("event:/An_Finale/An_Wow");
  }
}
