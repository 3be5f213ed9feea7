/*
 * Turns each bool-taking toggle of HideObjectsForAnimations.Instance into parameterless show and
 * hide methods, so callers that pass no arguments can switch scene sprites. A few methods combine
 * two toggles, such as both plaids or both table miniatures. Every call goes through the
 * singleton, so HideObjectsForAnimations must already have run Awake.
 */
using UnityEngine;

public class HideObjectForAnimationsProxy : MonoBehaviour
{
    public void ShowPrimers()
    {
        HideObjectsForAnimations.Instance.ShowPrimers(true);
    }
    
    public void HidePrimers()
    {
        HideObjectsForAnimations.Instance.ShowPrimers(false);
    }

    public void ShowTable()
    {
        HideObjectsForAnimations.Instance.ShowTable(true);
    }

    public void HideTable()
    {
        HideObjectsForAnimations.Instance.ShowTable(false);
    }

    public void ShowUnfinishedMini()
    {
        HideObjectsForAnimations.Instance.ShowUnfinishedMini(true);
    }

    public void HideUnfinishedMini()
    {
        HideObjectsForAnimations.Instance.ShowUnfinishedMini(false);
    }

    /// <summary>
    /// Hides both the unfinished and the finished miniature on the table.
    /// </summary>
    public void HideMinisOnTable()
    {
        HideUnfinishedMini();
        HideFinishedMini();
    }

    public void ShowFinishedMini()
    {
        HideObjectsForAnimations.Instance.ShowFinishedMini(true);
    }

    public void HideFinishedMini()
    {
        HideObjectsForAnimations.Instance.ShowFinishedMini(false);
    }

    public void ShowMiniOnPhoto()
    {
        HideObjectsForAnimations.Instance.ShowMiniOnPhoto(true);
    }

    public void HideMiniOnPhoto()
    {
        HideObjectsForAnimations.Instance.ShowMiniOnPhoto(false);
    }

    /// <summary>
    /// The sprite shown is the one matching the current Photo upgrade level.
    /// </summary>
    public void ShowPhotoCamera()
    {
        HideObjectsForAnimations.Instance.ShowPhotoCamera(true);
    }

    public void HidePhotoCamera()
    {
        HideObjectsForAnimations.Instance.ShowPhotoCamera(false);
    }

    /// <summary>
    /// The plain Plaid methods act on the sofa plaid, and the bed plaid has its own pair.
    /// </summary>
    public void ShowPlaid()
    {
        HideObjectsForAnimations.Instance.ShowPlaidSofa(true);
    }

    public void ShowAllPlaids()
    {
        ShowPlaid();
        ShowPlaidBed();
    }

    public void HideAllPlaids()
    {
        HidePlaid();
        HidePlaidBed();
    }

    public void HidePlaid()
    {
        HideObjectsForAnimations.Instance.ShowPlaidSofa(false);
    }

    public void ShowPlaidBed()
    {
        HideObjectsForAnimations.Instance.ShowPlaidBed(true);
    }

    public void HidePlaidBed()
    {
        HideObjectsForAnimations.Instance.ShowPlaidBed(false);
    }

    public void ShowBox()
    {
        HideObjectsForAnimations.Instance.ShowBox(true);
    }

    public void HideBox()
    {
        HideObjectsForAnimations.Instance.ShowBox(false);
    }

    /// <summary>
    /// Only hiding exists for the suitcase, with no show counterpart.
    /// </summary>
    public void HideSuitcase()
    {
        HideObjectsForAnimations.Instance.HideSuitcase();
    }
}
