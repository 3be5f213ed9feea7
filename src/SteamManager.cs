/*
 * Initializes the Steam API once, pumps its callbacks every frame and shuts it down on quit;
 * Initialized tells other code whether Steam calls can be made.
 */
using UnityEngine;
using Steamworks;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized { get; private set; }

    void Awake()
    {
        // A later instance returns here, so initialization runs only once per process.
        if (Initialized)
        {
            return;
        }

        try
        {
            // A false result or an exception leaves Initialized false.
            if (!SteamAPI.Init())
            {
                Debug.LogError("SteamAPI init failed.");
                return;
            }
            
            Initialized = true;
            Debug.Log("SteamAPI initialized successfully.");
        }
        catch (System.Exception e)
        {
            Debug.LogError("SteamAPI exception: " + e.Message);
        }
        
        // Reached after success or after an exception, but not after Init returns false.
        DontDestroyOnLoad(gameObject);
    }

    private void OnApplicationQuit()
    {
        if (Initialized)
        {
            SteamAPI.Shutdown();
        }
    }

    void Update()
    {
        if (Initialized)
        {
            // Steam delivers callback results only while this runs each frame.
            SteamAPI.RunCallbacks();
        }
    }
}
