/*
 * The game's credits.
 */
public class CreditsView : BaseView
{}
