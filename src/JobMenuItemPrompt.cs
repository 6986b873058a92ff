/*
 * Row for a prompt: the base class sets the icon from the prompt's job type, and lblContent shows
 * the prompt's text.
 */
using UnityEngine;


public class JobMenuItemPrompt : JobMenuItemBase
{
    public UILabel lblContent;

    public void Init()
    {
        base.Init();
    }

    public void SetDate(JobMenuPromptInfo info)
    {
        SetData(info.jobType);
        lblContent.text = info.content;
    }
    /// <summary>
    /// id becomes the row key in JobMenu, after the 'P' prefix.
    /// </summary>
    public class JobMenuPromptInfo
    {
        public string id;
        public string content;
        public int order;
        public JobVO.JobType jobType;
    }
}
