/// <summary>
/// Uses ButtonFrame as it is and adds no members of its own.
/// </summary>
public class TiltButtonController : ButtonFrame
{
}
