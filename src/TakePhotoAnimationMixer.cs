/*
 * Plays the take-photo clip that matches the Photo item level, for levels 0 to 2. It listens to
 * FurnitureManager.OnAddCurrentItem. When the Photo item changes while the work phase is
 * photoInProgress, it hides the photo camera object and restarts the new level's clip at the old
 * clip's normalized time.
 */
using UnityEngine;

public class TakePhotoAnimationMixer : MonoBehaviour
{
  public static TakePhotoAnimationMixer Instance;
  
  [SerializeField] private Animator _animator;
  private readonly int PHOTO_0 = Animator.StringToHash("Work_photo_take_photo_0");
  private readonly int PHOTO_1 = Animator.StringToHash("Work_photo_take_photo_1");
  private readonly int PHOTO_2 = Animator.StringToHash("Work_photo_take_photo_2");

  private void Awake()
  {
    Instance = this;
  }

  private void Start()
  {
    // Subscribed in Start, after every Awake has set singletons, and removed in OnDestroy.
    FurnitureManager.Instance.OnAddCurrentItem += ChangeAnimationWhilePhotoInProgress;
  }

  private void OnDestroy()
  {
    FurnitureManager.Instance.OnAddCurrentItem -= ChangeAnimationWhilePhotoInProgress;
  }

  private void ChangeAnimationWhilePhotoInProgress(EHomeItem homeItem, int level)
  {
    if (homeItem != EHomeItem.Photo)
    {
      return;
    }

    // Outside photoInProgress, a Photo change only alters which clip the next PlayTakePhoto picks.
    if (ActionController.Instance.WorkActionSystem.Phase != EWorkPhase.photoInProgress)
    {
      return;
    }
    
    HideObjectsForAnimations.Instance.ShowPhotoCamera(false);
    AnimatorStateInfo  stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
    float curPlayTime = stateInfo.normalizedTime;
    PlayTakePhoto(curPlayTime);
  }
  
  /// <summary>
  /// Levels outside 0 to 2 log an error and play nothing.
  /// </summary>
  public void PlayTakePhoto(float time = 0f)
  {
    switch (FurnitureManager.Instance.GetItemsLevel(EHomeItem.Photo))
    {
      case 0:
        _animator.Play(PHOTO_0, 0, time);
        break;
      case 1:
        _animator.Play(PHOTO_1, 0, time);
        break;
      case 2:
        _animator.Play(PHOTO_2, 0, time);
        break;
      default:
        Debug.LogError("Cant play animation take photo");
        break;
    }
  }
}
