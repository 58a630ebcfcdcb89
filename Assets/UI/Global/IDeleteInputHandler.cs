/// <summary>A view that acts on UIAction.Delete (called by GlobalDeleteInputHandler on the current view).</summary>
public interface IDeleteInputHandler
{
    void OnDeleteInput();
}
