/*
 * The content of one task, read from the content data: its id and type.
 */
public class BaseTaskContent
{
    public string id;
    public TaskType type;
}
