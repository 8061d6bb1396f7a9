/*
 * The content of one task, read from the content data: its id, type and title.
 */
public class BaseTaskContent
{
    public string id;
    public TaskType type;
    public string title;
}
