/*
 * Keeps sprite renderers in step with the miniature selected in MiniaturePaintSystem. The table's
 * finished and grey sprites refresh on each selection event. The photo sprite refreshes only when
 * the work-table name is requested.
 */
using UnityEngine;

public class MiniatureAnimationsController : MonoBehaviour
{
    public static MiniatureAnimationsController Instance;

    [SerializeField] private SpriteRenderer _finishedMiniatureOnTable;
    [SerializeField] private SpriteRenderer _unFinishedMiniatureOnTable;
    [SerializeField] private SpriteRenderer _finishedMiniatureOnPhoto;

    private MiniaturePaintSystem PaintSystem => MiniaturePaintSystem.Instance;

    private void Awake()
    {
        Instance = this;
    }
    
    /// <summary>
    /// This subscribes in Start, after every Awake has run, so it needs
    /// MiniaturePaintSystem.Instance to be assigned by then.
    /// </summary>
    private void Start() => 
        PaintSystem.OnMiniatureSelected += UpdateMiniatureVisual;

    private void OnDestroy() => 
        PaintSystem.OnMiniatureSelected -= UpdateMiniatureVisual;

    private void UpdateMiniatureVisual()
    {
        _finishedMiniatureOnTable.sprite = PaintSystem.CurrentMiniatureData.colorRoomSprite;
        _unFinishedMiniatureOnTable.sprite = PaintSystem.CurrentMiniatureData.greyRoomSprite;
    }

    private void UpdatePhotoMinitatureVisual()
    {
       _finishedMiniatureOnPhoto.sprite = PaintSystem.CurrentMiniatureData.colorRoomSprite;
    }

    /// <summary>
    /// Sets the photo sprite before returning the name, so one call both prepares the photo and
    /// yields the name.
    /// </summary>
    public string GetPlayWorkTableStandUpWithMiniName()
    {
        UpdatePhotoMinitatureVisual();
        return PaintSystem.CurrentMiniatureData.standUpWithMini;
    }
        public string GetPlayPhotoPlaceMiniName()
    {
        return PaintSystem.CurrentMiniatureData.placeMiniToPhoto;
    }
}
