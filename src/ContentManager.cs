/*
 * Loads the game's content, the tasks and the agenda issues, from the content data file in
 * Resources, and answers lookups by id or issue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Set by Awake, so it stays null until this component has woken; any caller of the lookups needs
/// it awake first.
/// </summary>
public class ContentManager : MonoBehaviour
{
    public static ContentManager instance { get; private set; }

    [SerializeField]
    [Tooltip("Path of the content data file under Resources.")]
    private string _contentPath = "Content";

    /// <summary>
    /// Tasks keyed by id; LoadData fills this by indexer, so a later entry with a repeated id
    /// replaces the earlier one.
    /// </summary>
    private Dictionary<string, BaseTaskContent> _tasks = new Dictionary<string, BaseTaskContent>();
    /// <summary>
    /// Issues keyed by type, with the same rule: the last entry of a type wins.
    /// </summary>
    private Dictionary<IssueType, IssueContent> _issues = new Dictionary<IssueType, IssueContent>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Loads the content data; onComplete runs once it is read.
    /// </summary>
    public void LoadData(Action onComplete)
    {
        StartCoroutine(LoadData_CR(onComplete));
    }

    private IEnumerator LoadData_CR(Action onComplete)
    {
        ResourceRequest request = Resources.LoadAsync<TextAsset>(_contentPath);
        // Yielding the request suspends the coroutine until the asynchronous load has finished.
        yield return request;

        TextAsset file = request.asset as TextAsset;
        // A missing file, or an asset that is not a TextAsset, logs an error and stops here, so
        // onComplete is never called.
        if (file == null)
        {
            Debug.LogError("Unable to find content at " + _contentPath);
            yield break;
        }

        JSONNode data = JSON.Parse(file.text);
        foreach (JSONNode node in data["tasks"].Children)
        {
            BaseTaskContent task = new BaseTaskContent();
            task.id = node["id"];
            task.type = Utils.Util.ParseEnum<TaskType>(node["type"]);
            _tasks[task.id] = task;
        }
        foreach (JSONNode node in data["issues"].Children)
        {
            IssueContent issue = new IssueContent();
            issue.type = Utils.Util.ParseEnum<IssueType>(node["type"]);
            issue.description = node["description"];
            issue.speech = node["speech"];
            _issues[issue.type] = issue;
        }

        // onComplete is optional; with null the data still loads.
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public BaseTaskContent GetTask(string id)
    {
        BaseTaskContent task;
        // The null check comes first because Dictionary.TryGetValue throws on a null key.
        return id != null && _tasks.TryGetValue(id, out task) ? task : null;
    }

    public IssueContent GetIssue(IssueType type)
    {
        IssueContent issue;
        return _issues.TryGetValue(type, out issue) ? issue : null;
    }
}
