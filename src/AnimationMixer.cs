/*
 * Picks the character's idle animations at random by weight, filtered by the current fresh value.
 * PlayIdleAnimation repeats the current clip until its repeat limit is reached, then clears every
 * clip's counter and draws a different clip. Before each draw, clips are re-marked usable or not
 * from FreshSystem. The weights of usable clips are normalised into chances summing to one, which
 * the draw walks as cumulative bands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnimationMixer : MonoBehaviour
{
    /// <summary>
    /// Working copy of _idleClips filled in Start; a draw can reorder it, because the draw sorts
    /// whichever list it receives.
    /// </summary>
    private List<RandomAnimation> _currentClips = new List<RandomAnimation>();
    
    public static AnimationMixer Instance;
    [SerializeField] private Animator _animator;
    [SerializeField] private List<RandomAnimation> _idleClips;
    
    private RandomAnimation _currentAnimation;
    private FreshSystem FreshSystem => FreshSystem.Instance;
    /// <summary>
    /// True only while the current idle clip is flagged canPaint.
    /// </summary>
    public bool CanPaint => _currentAnimation != null && _currentAnimation.canPaint;
    
    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        foreach (var clip in _idleClips)
        {
            _currentClips.Add(clip);
        }

        MarkAnimationsByFreshLimit();
        UpdateRandomChance(_currentClips);
    }

    private void MarkAnimationsByFreshLimit()
    {
        foreach (var animation in _currentClips)
        {
            animation.UpdateFresh(FreshSystem.FreshValue);
        }
    }

    /// <summary>
    /// The first draw picks from every clip; later draws exclude the current clip and renormalise
    /// chances over the rest, so a new draw does not repeat the clip just played.
    /// </summary>
    private RandomAnimation GetNextRandomAnimation()
    {
        MarkAnimationsByFreshLimit();
        
        if (_currentAnimation == null)
        {
            UpdateRandomChance(_currentClips);
            return GetRandomAnimationByChance(_currentClips);
        }
          
        var filteredClips = _currentClips.Where(anim => anim != _currentAnimation).ToList();

        UpdateRandomChance(filteredClips);
        return GetRandomAnimationByChance(filteredClips);
        
    }
    
    private RandomAnimation GetRandomAnimationByChance(List<RandomAnimation> clips)
    {
        // Walks usable clips in ascending chance; each owns the band from the running total to
        // that total plus its chance. With chances 0.25 and 0.75 and randomValue 0.6, the first
        // band [0, 0.25] is skipped and the second, [0.25, 1], is returned.
        float randomValue = UnityEngine.Random.Range(0f, 1f);

        float currentChance = 0;
        float upperBorder = 0;
        clips.Sort((a, b) => a.GetChance().CompareTo(b.GetChance()));
        foreach (var animation in clips)
        {
            if (animation.CanUse)
            {
                upperBorder += animation.GetChance();
                if (randomValue >= currentChance && randomValue <= upperBorder)
                {
                    return animation;
                }
                currentChance += animation.GetChance();
            }
        }
        
        // Reached only when no usable clip's band contains the value, for example when no clip is
        // usable; the first clip of the list is returned then.
        Debug.LogError("Не нашли рандом клип!!! Берем первый!!!");
        return clips.FirstOrDefault();
    }

    /// <summary>
    /// Divides each usable clip's weight by the sum of usable weights: weights 1 and 3 give chances
    /// 0.25 and 0.75. Unusable clips keep their old chance but the draw skips them.
    /// </summary>
    private void UpdateRandomChance(List<RandomAnimation> clips)
    {
        float allWeights = 0;
        
        foreach (var randomAnimation in clips)
        {
            if (randomAnimation.CanUse)
            {
                allWeights += randomAnimation.weight;
            }
        }

        // With no usable weight, chances are left unchanged rather than dividing by zero.
        if (allWeights == 0)
        {
            Debug.LogError("allWeights == 0!!!");
            return;
        }
        
        foreach (var randomAnimation in clips)
        {
            if (randomAnimation.CanUse)
            {
                randomAnimation.SetChance(randomAnimation.weight / allWeights);
            }
        }
    }

    private void StarNextAnimation()
    {
        _currentAnimation = GetNextRandomAnimation();
        // The clip's name is used as the Animator trigger, so each RandomAnimation name has to
        // match a trigger in the controller.
        _animator.SetTrigger(_currentAnimation.name);
        _currentAnimation.IncrementCounter();
    }
        

    private void ResetAll()
    {
        foreach (var clip in _currentClips)
        {
            clip.ResetLimit();
        }
    }

    /// <summary>
    /// Repeats the current clip until IsLimitReached. With maxRepeatTimes 3, the clip plays three
    /// times, and the fourth call resets all counters and draws a different clip.
    /// </summary>
    private void PlayNextIdle()
    {
        if (_currentAnimation == null)
        {
            StarNextAnimation();
            return;
        }
        
        if (_currentAnimation.IsLimitReached())
        {
            ResetAll();
            StarNextAnimation();
            return;
        }
            
        
        _animator.SetTrigger(_currentAnimation.name);
        _currentAnimation.IncrementCounter();
    }
    
    public void PlayIdleAnimation()
    {
        PlayNextIdle();
    }
}
