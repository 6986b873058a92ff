/// <summary>
/// Whether the report box list is in edit (select and delete) mode.
/// </summary>
public enum MailboxViewState
{
    EDIT_OUT,
    EDIT_IN,
}
