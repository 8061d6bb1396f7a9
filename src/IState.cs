/*
 * A state class whose whole persisted state lives in one SimpleJSON node.
 */
using SimpleJSON;

public interface IState
{
    JSONNode json { get; set; }
}
