/*
 * Plays the alarm's ring state from its start, then returns the animator to idle after _duration
 * seconds.
 */
using UnityEngine;

public class AlarmAnimationController : MonoBehaviour
{
    [SerializeField] private float _duration = 2f;
    [SerializeField] private Animator _animator;

    private readonly string _ring = "Ring";
    private readonly string _idle = "Idle";

    public void PlayAnimation()
    {
        _animator.Play(_ring, 0, 0f);
        Invoke(nameof(PlayIdle),_duration);
    }

    private void PlayIdle()
    {
        _animator.Play(_idle, 0, 0f);
    }
}
