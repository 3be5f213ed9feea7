/*
 * A static handle to the most recently awakened instance, used to host coroutines.
 */
using UnityEngine;

public class CoroutineHandler : MonoBehaviour {
    public static CoroutineHandler Instance;

    private void Awake() {
        Instance = this;
    }
}
