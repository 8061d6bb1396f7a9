/*
 * The content of one agenda issue, read from the content data: the description shown when it is
 * picked and the speech given for it.
 */
public class IssueContent
{
    public IssueType type;
    public string description;
    public string speech;
}
