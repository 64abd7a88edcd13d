/// <summary>
/// Indexes of a hat's animation models for HatComponent.GetAnimationStateName: 0 is the main
/// idle, 1 the win (royal flush) animation.
/// </summary>
public static class HatState
{
	public const int ROYALFLUSH = 1;
}
