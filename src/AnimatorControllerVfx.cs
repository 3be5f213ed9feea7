/*
 * Fires one Animator trigger for the finished work-table effect. Awake publishes the static
 * Instance, so PlayVfx is reachable only after that.
 */
using UnityEngine;

public class AnimatorControllerVfx : MonoBehaviour
{
  public static AnimatorControllerVfx Instance;

  [SerializeField] private Animator _animator;
  
  private readonly int _vfx = Animator.StringToHash("Work_table_finished_vfx");
  
  private void Awake()
  {
    Instance = this;
  }

  public void PlayVfx()
  {
    _animator.SetTrigger(_vfx);
  }
}
