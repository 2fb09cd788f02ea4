/// <summary>
/// Adds nothing to ButtonFrame: the pause frame is shown, enabled and scaled as a whole.
/// </summary>
public class PauseButtonController : ButtonFrame
{
}
