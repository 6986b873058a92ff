/*
 * Keeps a local copy of the player's bookmark list in step with the server and posts an event for
 * each change. DoInit attaches two socket listeners: the list reply replaces the whole cache,
 * while the single-bookmark reply is applied according to _requestState. The most recent create,
 * update or remove call sets that field just before sending, so callers should await a reply
 * before sending another such request. The query methods only filter the cache and send nothing.
 * In test mode each reply handler sends the next request, walking through list, create, update,
 * remove and list again.
 */
using System;
using System.Collections.Generic;
using proto_structs;

public class BookmarkProxy : Proxy
{
    /// <summary>
    /// Records which single-bookmark request was sent last; OnRpBookmark reads it to decide whether
    /// the returned bookmark is added, replaced or removed.
    /// </summary>
    enum RequestState
    {
        None,
        Creating,
        Updating,
        Removing,
    }

    private RequestState _requestState = RequestState.None;
    /// <summary>
    /// Replaced wholesale by each list reply and set to null by DoDestroy, so no query method may
    /// be called after destroy.
    /// </summary>
    private List<Bookmark> _bookmarks = new List<Bookmark>();
    private bool _responseReceived = false;

    /// <summary>
    /// Set only by Test; it turns on the chained request sequence in both reply handlers.
    /// </summary>
    bool _testMode = false;

    public BookmarkProxy()
    {

    }

    public override void DoInit()
    {
        // Attaching the listeners here lets replies to any request sent after init reach the
        // handlers.
        RegisterNetworkHandlers();
    }

    public override void DoDestroy()
    {
        // Removing the listeners first keeps the handlers, which read _bookmarks, from running
        // against the nulled list.
        UnRegisterNetworkHandlers();
        _bookmarks = null;
    }

    public void RegisterNetworkHandlers()
    {
        App.SocketMgr.AddListener(common.ResponseId.BOOKMARK_LIST, OnRpBookmarkList);
        App.SocketMgr.AddListener(common.ResponseId.BOOKMARK, OnRpBookmark);
    }

    public void UnRegisterNetworkHandlers()
    {
        App.SocketMgr.RmListener(common.ResponseId.BOOKMARK_LIST, OnRpBookmarkList);
        App.SocketMgr.RmListener(common.ResponseId.BOOKMARK, OnRpBookmark);
    }

    #region Interface
    //several methods to operate the Bookmark list saved locally
    //FindAll, Favorites, Friends, Enemies, Categories
    public List<Bookmark> FindAll(Predicate<Bookmark> predicate)
    {
        // List.FindAll builds a new list, so callers can add to or drop from the result without
        // changing the cache's membership.
        return _bookmarks.FindAll(predicate);
    }

    public List<Bookmark> Favorites()
    {
        return FindAll((Bookmark obj) => { return obj.category == proto_structs.BookmarkCategory.FAVOR; });
    }

    public List<Bookmark> Friends()
    {
        return FindAll((Bookmark obj) => { return obj.category == proto_structs.BookmarkCategory.FRIEND; });
    }

    public List<Bookmark> Enemies()
    {
        return FindAll((Bookmark obj) => { return obj.category == proto_structs.BookmarkCategory.ENEMY; });
    }

    public Dictionary<proto_structs.BookmarkCategory, List<Bookmark>> Categories
    {
        get
        {
            // A new dictionary is built on every read, with one key per enum value; categories
            // with no bookmarks map to empty lists.
            var dictResult = new Dictionary<proto_structs.BookmarkCategory, List<Bookmark>>();
            foreach (proto_structs.BookmarkCategory cat in Enum.GetValues(typeof(proto_structs.BookmarkCategory)))
            {
                dictResult.Add(cat, FindAll((Bookmark obj) => { return obj.category == cat; }));
            }
            return dictResult;
        }
    }
    #endregion

    #region Request
    //send request: GetBookmarkList, CreateBookmark, RmBookmark, UpdateBookmark
    public void RequestGetBookmarkList()
    {
        // The list request has no body; its reply arrives in OnRpBookmarkList.
        var request = RequestVO.CreateEmpty();
        App.SocketMgr.SendProto(common.RequestId.H_GET_BOOKMARK_LIST, request.seqNum, request);
    }

    public void CreateBookmark(Bookmark bookmark)
    {
        // Every mutating request clears the reply flag and records its kind before sending, so
        // OnRpBookmark will treat the reply as an add.
        _responseReceived = false;
        _requestState = RequestState.Creating;

        var req = RequestVO.Create<RqBookmark>();
        req.category = bookmark.category;
        req.desc = bookmark.desc;
        req.x = bookmark.x;
        req.y = bookmark.y;
        // The id goes out empty; the bookmark that gets cached is the one in the server reply.
        req.bookmarkId = string.Empty;

        App.SocketMgr.SendProto(common.RequestId.H_CREATE_BOOKMARK,
            req.rqData.seqNum, req);
    }

    public void RmBookmark(uint x, uint y)
    {
        // Removal is keyed only by coordinates; the reply's x and y later drop every cached entry
        // at that spot.
        _responseReceived = false;
        _requestState = RequestState.Removing;

        var req = RequestVO.Create<RqBookmark>();
        req.x = x;
        req.y = y;
        req.bookmarkId = string.Empty;

        //these properties makes no sense in RmBookmark, but it is expected
        req.category = proto_structs.BookmarkCategory.FAVOR;
        req.desc = string.Empty;
        App.SocketMgr.SendProto(common.RequestId.H_DELETE_BOOKMARK,
            req.rqData.seqNum, req);
    }

    public void UpdateBookmark(Bookmark bookmark)
    {
        _responseReceived = false;
        _requestState = RequestState.Updating;
        var req = RequestVO.Create<RqBookmark>();
        req.category = bookmark.category;
        req.desc = bookmark.desc;
        req.x = bookmark.x;
        req.y = bookmark.y;
        req.bookmarkId = string.Empty;
        App.SocketMgr.SendProto(common.RequestId.H_UPDATE_BOOKMARK,
            req.rqData.seqNum, req, true, delegate() { });
    }
    #endregion

    #region Response
    //receive response: OnRpBookmarkList, OnRpBookmark
    void OnRpBookmarkList(object vo)
    {
        var rp = vo as RpBookmarkList;

        // The server list replaces the cache instead of being merged into it, so entries added
        // locally before this reply are discarded.
        _bookmarks = rp.bookmarkList;

        App.EventMgr.Post(EventId.BookmarksReceived, _bookmarks);

        //check response
        if (_testMode)
        {
            PrintBookmarkList();
            // The test run begins by creating one bookmark when the server returns none.
            if (_bookmarks.Count == 0)
            {
                var bm = new Bookmark();
                bm.category = proto_structs.BookmarkCategory.ENEMY;
                bm.x = 123;
                bm.y = 456;
                bm.desc = "try to create one";
                this.CreateBookmark(bm);
            }
        }
    }

    void OnRpBookmark(object vo)
    {
        var rp = vo as RpBookmark;

        // The branch depends on the last request sent, not on anything in the reply.
        if (_requestState == RequestState.Creating)
        {
            _bookmarks.Add(rp.bookmark);
            App.EventMgr.Post(EventId.BookmarkAdded, rp.bookmark);
        }
        else if (_requestState == RequestState.Updating)
        {
            // Entries are matched by coordinates. The first cached entry at the reply's x,y is
            // kept as the old value, every entry there is removed, and the reply is appended.
            // Example: cache [A(1,2), B(3,4)] with reply B'(3,4) becomes [A, B'], with old value
            // B. If nothing matches, the old value is the type's default.
            var bmOld = _bookmarks.Find((Bookmark b) =>
            {
                return b.x == rp.bookmark.x && b.y == rp.bookmark.y;
            });
            _bookmarks.RemoveAll((Bookmark b) =>
            {
                return b.x == rp.bookmark.x && b.y == rp.bookmark.y;
            });
            _bookmarks.Add(rp.bookmark);

            // The event payload pairs the previous bookmark, when one was found, with the one the
            // server returned.
            var tuple = new Tupple<Bookmark, Bookmark>();
            tuple.Item1 = bmOld;
            tuple.Item2 = rp.bookmark;
            App.EventMgr.Post(EventId.BookmarkUpdated, tuple);
        }
        else if (_requestState == RequestState.Removing)
        {
            // Every cached entry at the reply's coordinates goes, not just the first.
            _bookmarks.RemoveAll((Bookmark b) =>
            {
                return b.x == rp.bookmark.x && b.y == rp.bookmark.y;
            });
            App.EventMgr.Post(EventId.BookmarkRemoved, rp.bookmark);
        }

        // Test sequence: one bookmark leads to a second create, two lead to an update of the
        // first, an update leads to removing the first, and a removal fetches the list again.
        if (_testMode)
        {
            if (_requestState == RequestState.Creating)
            {
                PrintBookmarkList();

                // The first cached bookmark is modified in place before it is sent as an update.
                if (_bookmarks.Count == 2)
                {
                    //now we can do Update
                    var bmTest = _bookmarks[0];
                    bmTest.category = proto_structs.BookmarkCategory.FRIEND;
                    bmTest.desc = "i'm updated";
                    this.UpdateBookmark(bmTest);
                }
                else if (_bookmarks.Count == 1)
                {
                    var bm = new Bookmark();
                    bm.category = proto_structs.BookmarkCategory.ENEMY;
                    bm.x = 777;
                    bm.y = 888;
                    bm.desc = "try to create the second";
                    this.CreateBookmark(bm);
                }
            }
            else if (_requestState == RequestState.Updating)
            {
                PrintBookmarkList();

                //send Remove op then
                if (_bookmarks.Count > 0)
                {
                    var bmTest = _bookmarks[0];
                    this.RmBookmark(bmTest.x, bmTest.y);
                }
            }
            else if (_requestState == RequestState.Removing)
            {
                PrintBookmarkList();

                //do one more to GetBookmarkList to check if the bookmark list is empty now
                this.RequestGetBookmarkList();
            }

        }

        if (_responseReceived)
        {
            _requestState = RequestState.None;
        }
    }
    #endregion

    #region Test
    /// <summary>
    /// Starting from a list request drives the whole chained sequence through the reply handlers.
    /// </summary>
    public void Test()
    {
        _testMode = true;
        this.RequestGetBookmarkList();
    }

    void PrintBookmark(Bookmark bm)
    {
    }

    void PrintBookmarkList()
    {
        foreach (var bm in _bookmarks)
        {
            PrintBookmark(bm);
        }
    }
    #endregion
}
