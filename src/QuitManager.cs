using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
/// <summary>
/// Принудительно завершает процесс приложения при уничтожении объекта (кроме редактора).
/// </summary>
public class QuitManager : MonoBehaviour
{
    private void OnDestroy()
    {
        if (Application.isEditor)
            return;
        else
        {
            Application.Quit();
            // Kills the process after asking to quit, so nothing runs after this object is
            // destroyed; the editor is skipped so play mode can end normally.
            Process.GetCurrentProcess().Kill();
        }

    }
}
