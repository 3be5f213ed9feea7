/*
 * Plays the sleep start, idle, end and burnout-end clips, choosing the sofa or the bed variant by
 * the Bed level from FurnitureManager. Level 0 picks sofa and level 1 picks bed. Any other level
 * logs an error and leaves the animator unchanged. The WhileChangeItem methods read the normalized
 * time of the current layer-0 state and replay the matching variant from that point. Swapping
 * furniture mid-clip therefore keeps its progress.
 */
using UnityEngine;

public class SleepAnimationMixer : MonoBehaviour
{
  public static SleepAnimationMixer Instance;
  
  [SerializeField] private Animator _animator;

  private readonly int SOFA_START = Animator.StringToHash("Sleep_sofa_start");
  private readonly int SOFA_IDLE = Animator.StringToHash("Sleep_sofa_idle");
  private readonly int SOFA_END = Animator.StringToHash("Sleep_sofa_end");
  private readonly int SOFA_END_WITH_DEPRESSION = Animator.StringToHash("Burnout_sleep_sofa_end");
  private readonly int BED_START = Animator.StringToHash("Sleep_bed_start");
  private readonly int BED_IDLE = Animator.StringToHash("Sleep_bed_idle");
  private readonly int BED_END = Animator.StringToHash("Sleep_bed_end");
  private readonly int BED_END_WITH_DEPRESSION = Animator.StringToHash("Burnout_sleep_bed_end");
  
  private void Awake()
  {
    Instance = this;
  }

  public void PlayStartWhileChangeItem()
  {
    AnimatorStateInfo stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
    // Normalized time is the fraction played, for example 0.4 at 40 percent. It can exceed 1 once
    // a state has looped.
    float curPlayTime = stateInfo.normalizedTime;
    PlayStart(curPlayTime);
  }

  public void PlayEndWhileChangeItem()
  {
    AnimatorStateInfo stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
    float curPlayTime = stateInfo.normalizedTime;
    PlayEnd(curPlayTime);
  }
  
  public void PlaySleepEndWithDepressionWhileChangeItem()
  {
    AnimatorStateInfo stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
    float curPlayTime = stateInfo.normalizedTime;
    PlaySleepEndWithDepression(curPlayTime);
  }
  
  /// <summary>
  /// starTimet is a normalized start time. The default 0 plays from the beginning.
  /// </summary>
  public void PlayStart(float starTimet = 0f)
  {
    switch (FurnitureManager.Instance.GetItemsLevel(EHomeItem.Bed))
    {
      case 0:
        _animator.Play(SOFA_START, 0, starTimet);
        break;
      case 1:
        _animator.Play(BED_START, 0, starTimet);
        break;
      default:
        Debug.LogError("Cant play animation start bed");
        break;
    }
  }
  
  public void PlayEnd(float starTimet = 0f)
  {
    switch (FurnitureManager.Instance.GetItemsLevel(EHomeItem.Bed))
    {
      case 0:
        _animator.Play(SOFA_END, 0, starTimet);
        break;
      case 1:
        _animator.Play(BED_END, 0, starTimet);
        break;
      default:
        Debug.LogError("Cant play animation end bed");
        break;
    }
  }

  /// <summary>
  /// Idle always restarts from 0 and has no WhileChangeItem counterpart.
  /// </summary>
  public void PlayIdle()
  {
    switch (FurnitureManager.Instance.GetItemsLevel(EHomeItem.Bed))
    {
      case 0:
        _animator.Play(SOFA_IDLE, 0, 0f);
        break;
      case 1:
        _animator.Play(BED_IDLE, 0, 0f);
        break;
      default:
        Debug.LogError("Cant play animation bed idle");
        break;
    }
  }
  
  /// <summary>
  /// Burnout end follows the same level switch as PlayEnd, with its own pair of states.
  /// </summary>
  public void PlaySleepEndWithDepression(float starTimet = 0f)
  {
    switch (FurnitureManager.Instance.GetItemsLevel(EHomeItem.Bed))
    {
      case 0:
        _animator.Play(SOFA_END_WITH_DEPRESSION, 0, starTimet);
        break;
      case 1:
        _animator.Play(BED_END_WITH_DEPRESSION, 0, starTimet);
        break;
      default:
        Debug.LogError("Cant play aBED_END_WITH_DEPRESSION");
        break;
    }
  }
}
