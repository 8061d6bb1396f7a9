/*
 * Tells the player that the connection to the server was lost.
 */
public class DisconnectionView : BaseView
{}
