/*
 * Drives the cat's Animator from two sources. The first is CatController events for the sleep and
 * sit poses, each played instantly through a checked CrossFade. The second is per-frame movement:
 * it picks a Move_N state from the direction toward the current path node of CatCharacterMovement.
 * Start pushes three clip durations from the timing data into CatController, subscribes to its
 * nine pose events and begins in sleep idle. OnDestroy removes the same nine handlers. _canMove
 * and _currentTrigger tie the two sources together. Every pose handler clears _canMove, which lets
 * Update forget the last move clip, so the next walk starts its clip fresh.
 */
using UnityEngine;

public class CatAnimatorController : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private CatCharacterMovement _movement;

    private readonly int _sleepStart = Animator.StringToHash("Sleep_start");
    private readonly int _sleepIdle = Animator.StringToHash("Sleep_idle");
    private readonly int _sleepEnd = Animator.StringToHash("Sleep_end");
    private readonly int _sitRightStart = Animator.StringToHash("Sit_start_right");
    private readonly int _sitRightIdle = Animator.StringToHash("Sit_idle_right");
    private readonly int _sitRightEnd = Animator.StringToHash("Sit_end_right");
    private readonly int _sitLeftStart = Animator.StringToHash("Sit_start_left");
    private readonly int _sitLeftIdle = Animator.StringToHash("Sit_idle_left");
    private readonly int _sitLeftEnd = Animator.StringToHash("Sit_end_left");

    private const string MOVE_PREFIX = "Move_";
    /// <summary>
    /// Fallback direction when the movement vector falls inside the dead zone. It starts at 3, the
    /// right-down code.
    /// </summary>
    private int _lastDirection = 3;
    /// <summary>
    /// Name of the move state last started. Update compares against it so the same clip is not
    /// restarted every frame.
    /// </summary>
    private string _currentTrigger;
    
    private bool _canMove;
    /// <summary>
    /// Resolved through the GameItemsDatabase singleton on every access, not cached.
    /// </summary>
    private AnimationTimingData AnimationsData => GameItemsDatabase.Instance.AnimationTimingData;

    private void Start()
    {
        // The right-side sit start length is used for both sit start and sit end. A name missing
        // from catEntries yields 0.
        CatController.Instance.SetSitStartEndDuration(AnimationsData.GetCatDuration("Sit_start_right"));
        CatController.Instance.SetSleepStartDuration(AnimationsData.GetCatDuration("Sleep_start"));
        CatController.Instance.SetSleepEndDuration(AnimationsData.GetCatDuration("Sleep_end"));
        
        // CatController.Instance must exist by Start. Each subscription here has a matching
        // removal in OnDestroy.
        CatController.Instance.OnSleepStart += PlaySleepStart;
        CatController.Instance.OnSleepIdle += PlaySleepIdle;
        CatController.Instance.OnSleepEnd += PlaySleepEnd;
        
        CatController.Instance.OnSitRightStart += PlaySitRightStart;
        CatController.Instance.OnSitRightIdle += PlaySitRightIdle;
        CatController.Instance.OnSitRightEnd += PlaySitRightEnd;

        CatController.Instance.OnSitLeftStart += PlaySitLeftStart;
        CatController.Instance.OnSitLeftIdle += PlaySitLeftIdle;
        CatController.Instance.OnSitLeftEnd += PlaySitLeftEnd;
        // Sets the initial pose, which also clears _canMove.
        PlaySleepIdle();
    }
    
    private void OnDestroy()
    {
        CatController.Instance.OnSleepStart -= PlaySleepStart;
        CatController.Instance.OnSleepIdle -= PlaySleepIdle;
        CatController.Instance.OnSleepEnd -= PlaySleepEnd;
        
        CatController.Instance.OnSitRightStart -= PlaySitRightStart;
        CatController.Instance.OnSitRightIdle -= PlaySitRightIdle;
        CatController.Instance.OnSitRightEnd -= PlaySitRightEnd;
        
        CatController.Instance.OnSitLeftStart -= PlaySitLeftStart;
        CatController.Instance.OnSitLeftIdle -= PlaySitLeftIdle;
        CatController.Instance.OnSitLeftEnd -= PlaySitLeftEnd;
    }

    private void Update()
    {
        if (_movement == null || _animator == null) return;

        // After walking, _canMove stays true, so stopping keeps _currentTrigger. Resuming in the
        // same direction therefore continues the clip rather than restarting it. Only after a pose
        // event clears _canMove is the trigger dropped.
        if (!_movement.IsMoving && !_canMove)
        {
            _currentTrigger = null;   // ← можно продолжить движение
        }
        
        if (_movement.IsMoving)
        {
            var directionToMove = GetMovementDirection();
            int dir = DetermineDirection(directionToMove.x, directionToMove.y);
            // Example: a direction of (0.7, -0.7) gives 3, so the state played is "Move_3".
            string trigger = MOVE_PREFIX + dir;
            
            if (trigger != _currentTrigger)
            {
                // Plays by state name on layer 0 from time 0. The state must exist under exactly
                // this name.
                _animator.Play(trigger, 0, 0f);
                _currentTrigger = trigger;
            }
            // Remembered so that a zero vector on a later frame keeps the last facing.
            _lastDirection = dir;
            _canMove = true;
        }
    }

    private Vector2 GetMovementDirection()
    {
        // Получаем путь и текущую цель
        var path = _movement.CurrentPath;
        int index = _movement.CurrentPathIndex;

        // A finished path, with an index at or past Count, returns zero. DetermineDirection then
        // maps zero to _lastDirection.
        if (path == null || path.Count == 0 || index >= path.Count)
            return Vector2.zero;

        Vector3 target = path[index].transform.position;
        Vector3 current = transform.position;

        // Normalization happens in 3D, so any z offset shrinks x and y before the 0.01 dead zone
        // is applied.
        Vector3 dir3D = (target - current).normalized;
        return new Vector2(dir3D.x, dir3D.y);
    }
    
    /// <summary>
    /// Maps sign pairs to codes 1 to 9 in a keypad-like layout, with 5 unused. Example: dx 0.005
    /// and dy 0.8 snap dx to 0 and give 8.
    /// </summary>
    private int DetermineDirection(float dx, float dy)
    {
        if (Mathf.Abs(dx) < 0.01f) dx = 0f;
        if (Mathf.Abs(dy) < 0.01f) dy = 0f;

        if (dx < 0f && dy < 0f) return 1; // LeftDown
        if (dx == 0f && dy < 0f) return 2; // Down
        if (dx > 0f && dy < 0f) return 3; // RightDown
        if (dx < 0f && dy == 0f) return 4; // Left
        if (dx > 0f && dy == 0f) return 6; // Right
        if (dx < 0f && dy > 0f) return 7; // LeftUp
        if (dx == 0f && dy > 0f) return 8; // Up
        if (dx > 0f && dy > 0f) return 9; // RightUp

        // Reached only when both components are zero after snapping.
        return _lastDirection;
    }

    /// <summary>
    /// With _canMove true, the idle branch of Update stops clearing _currentTrigger.
    /// </summary>
    public void AllowToMove()
    {
        _canMove = true;
    }

    private void TryPlay(int animationId)
    {
        // An unknown state logs its integer hash, not its name, and leaves the current state
        // playing.
        if (!_animator.HasState(0, animationId))
        {
            Debug.LogError($"Animation '{animationId}' not found in layer 0");
            return;
        }

        // A zero-length CrossFade switches at once. It does not set _currentTrigger, so the
        // cleared _canMove is what resets it.
        _animator.CrossFade(animationId, 0f);
    }

    private void PlaySleepStart()
    {
        _canMove = false;
        TryPlay(_sleepStart);
    }
    
    private void PlaySleepIdle()
    {
        _canMove = false;
        TryPlay(_sleepIdle);
    }
    
    private void PlaySleepEnd()
    {
        _canMove = false;
        TryPlay(_sleepEnd);
    }

    private void PlaySitRightStart()
    {
        _canMove = false;
        TryPlay(_sitRightStart);
    }
    
    private void PlaySitRightIdle()
    {
        _canMove = false;
        TryPlay(_sitRightIdle);
    }
    
    private void PlaySitRightEnd()
    {
        _canMove = false;
        TryPlay(_sitRightEnd);
    }

    private void PlaySitLeftStart()
    {
        _canMove = false;
        TryPlay(_sitLeftStart);
    }
    
    private void PlaySitLeftIdle()
    {
        _canMove = false;
        TryPlay(_sitLeftIdle);
    }
    
    private void PlaySitLeftEnd()
    {
        _canMove = false;
        TryPlay(_sitLeftEnd);
    }
}
