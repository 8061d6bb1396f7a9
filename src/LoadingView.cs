/*
 * Shown while the game loads its content, views and connection.
 */
public class LoadingView : BaseView
{}
