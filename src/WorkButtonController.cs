/*
 * Connects the table's work button to the action sequence. A click asks the sequence to work
 * unless the player is burnt out, and then hides the button. Hover is allowed again when a new
 * sequence starts, unless the controller is blocked. The instance set in Awake is exposed
 * statically.
 */
using UnityEngine;

public class WorkButtonController : MonoBehaviour
{
    [SerializeField] private ActionSequenceController _actionSequenceController;
    [SerializeField] private TableButtonWork _tableButtonWork;
    
    private bool _isBlocked;

    public static WorkButtonController Instance { get; private set; }

    private void Awake() => Instance = this;
    
    private void Start()
    {
        _actionSequenceController.OnStartSequence += UpdateButtonVisibility;
        // Handlers run in the order they were added, so the work request comes before the button
        // is hidden.
        _tableButtonWork.OnClicked += Work;
        _tableButtonWork.OnClicked += HideWorkButton;
    }

    private void OnDestroy()
    {
        _actionSequenceController.OnStartSequence -= UpdateButtonVisibility;
        _tableButtonWork.OnClicked -= Work;
        _tableButtonWork.OnClicked -= HideWorkButton;
    }

    private void Work()
    {
        if (FreshSystem.Instance.IsBurnOut)
            return;
            
        _actionSequenceController.ForceWork();
    }

    private void UpdateButtonVisibility(EPlayerAction action)
    {
        if (_isBlocked == true)
        {
            _tableButtonWork.SetCanHover(false);
            return;
        }
        
        // Hover stays off only while the starting action is work.
        bool canHover = action != EPlayerAction.work;
        _tableButtonWork.SetCanHover(canHover);
    }

    private void HideWorkButton()
    {
        _tableButtonWork.SetCanHover(false);
        _tableButtonWork.HideOutline();
    }

    public void Block()
    {
        HideWorkButton();
        _isBlocked = true;
    }

    /// <summary>
    /// Clearing the flag does not restore hover; that waits for the next sequence start.
    /// </summary>
    public void Unblock()
    {
        _isBlocked = false;
    }
    
    public void ForceWorkFromLoad()
    {
        Work();

        HideWorkButton();
    }
}
