/*
 * Where the player picks an avatar for a new game.
 */
public class AvatarSelectionView : BaseView
{}
