/*
 * Holds the realm entries given by the mediator; SetInfo keeps the caller's list instance itself,
 * not a copy, and then calls RecreateAll.
 */
using System.Collections.Generic;
using proto_structs;

public class UIRealmView : GUIView
{
    /// <summary>
    /// Pairs a realm with its click handler; handler is null for realms the mediator does not allow
    /// entering.
    /// </summary>
    public class RealmItemInfo
    {
        public Realm metaData;
        public EventDelegate handler;
    }

    private List<RealmItemInfo> infoList = new List<RealmItemInfo>();

    public void SetInfo(List<RealmItemInfo> infoList)
    {
        this.infoList = infoList;
        RecreateAll();
    }

    private void RecreateAll()
    {
    }
}
