/// <summary>
/// Base panel controller whose overridable ResetMenu does nothing by default.
/// </summary>
public class PannelUiController : UiIniter
{
    public virtual void ResetMenu()
    {}
}
