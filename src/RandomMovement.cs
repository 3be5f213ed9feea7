/*
 * Walks the character through a set number of random waypoints, one at a time, pausing between
 * them, and never picks the same waypoint twice in a row.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
/// <summary>
/// Проигрывает рандомную анимацию прогулки по игре поста старта сцены театра.
/// </summary>
public class RandomMovement : MonoBehaviour
{
    [SerializeField]
    private List<Transform> _pointsOfInterest = new List<Transform>();

    [SerializeField]
    private float _minPointTime = 2f;
    [SerializeField] 
    private float _maxPointTime = 4f;
    [SerializeField]
    private int _counter = 5;
    private int _lastPointIndex = -1;
    private const float MS_CONVERSION = 1000f;

    private async void Start()
    {
        if (_pointsOfInterest.Count == 0)
        {
            Debug.LogWarning("No points of interest set for RandomMovement.");
            return;
        }

        await RunRandomMovementAsync();
    }
    private async Task RunRandomMovementAsync()
    {
        // Each move waits for the walk to finish and then for the pause, so moves never overlap.
        for (int moves = _counter; moves > 0; moves--)
        {
            int currentPointIndex = GetRandomPointIndex();
            _lastPointIndex = currentPointIndex;

            Transform currentPoint = _pointsOfInterest[currentPointIndex];
            await CharacterMovement.Instance.MoveToAsync(
                TilemapPathfinding.Instance.WorldToGrid(currentPoint.position));
            // Converts the random pause from seconds to milliseconds, so 2.5 s becomes 2500.
            await Task.Delay((int)(Random.Range(_minPointTime, _maxPointTime) * MS_CONVERSION));
        }
    }

    private int GetRandomPointIndex()
    {
        int totalPoints = _pointsOfInterest.Count;
        
        if (totalPoints <= 1)
            return 0;
            
        // Draws from one fewer index and then shifts past the last one, so a repeat is impossible.
        // Example: with four points and last index 2, a draw of 2 becomes 3 and a draw of 1 stays
        // 1.
        int newIndex = Random.Range(0, totalPoints - 1);
        
        if (_lastPointIndex != -1 && newIndex >= _lastPointIndex)
            newIndex++;
            
        return newIndex;
    }
}
