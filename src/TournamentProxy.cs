/*
 * Holds the tournament list sent by the server and routes tournament summary and rank replies to
 * callers. Each request method queues its callback under one of four tokens and sends a socket
 * request; the matching reply handler dequeues the oldest callback for that token and calls it, so
 * replies of one kind are handed out in request order. A per-update check posts
 * TournamentListUpdated whenever a tournament's visible, open or close time is passed. Private
 * helpers build randomized rank data into FakeServerData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using proto_structs;
using common;

public class TournamentProxy : Proxy
{
    private static readonly bool                     ServerBot = false;
    private Dictionary<string, TournamentInfo>       tournaments = new Dictionary<string, TournamentInfo>();
    /// <summary>
    /// One FIFO queue of pending callbacks per reply kind; GetCallbackQueue indexes this dictionary
    /// directly, so only these four tokens exist and any other throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, Queue<Action<object>>> callbackDict = new Dictionary<string, Queue<Action<object>>>() 
    {
        { "summary", new Queue<Action<object>>() },
        { "player_ranks", new Queue<Action<object>>() },
        { "alliance_ranks", new Queue<Action<object>>() },
        { "member_ranks", new Queue<Action<object>>() }
    };
    /// <summary>
    /// Filled per tournament id by GenerateFakeServerData.
    /// </summary>
    private Dictionary<string, FakeServerData>       fakeData = new Dictionary<string, FakeServerData>();
    /// <summary>
    /// Server time in milliseconds at the previous UpdateProc; together with the current time it
    /// bounds the window checked for tournament time crossings.
    /// </summary>
    private ulong                                    lastUpdateTimeMS;

    public Dictionary<string, TournamentInfo> Tournaments
    {
        get { return this.tournaments; }
    }
    /// <summary>
    /// Registers the five reply handlers and the update hook; lastUpdateTimeMS starts at the
    /// current server time, so UpdateProc reacts only to crossings after init.
    /// </summary>
    public override void DoInit()
    {
        App.SocketMgr.AddListener( ResponseId.TOURNAMENT_LIST, OnRpTournamentList );
        App.SocketMgr.AddListener( ResponseId.TOURNAMENT_SUMMARY, OnRpTournamentSummary );
        App.SocketMgr.AddListener( ResponseId.TOURNAMENT_PLAYER_RANK_LIST, OnRpTournamentPlayerRankList );
        App.SocketMgr.AddListener( ResponseId.TOURNAMENT_ALLIANCE_RANK_LIST, OnRpTournamentAllianceRankList );
        App.SocketMgr.AddListener( ResponseId.TOURNAMENT_MEMBER_RANK_LIST, OnRpTournamentMemberRankList );
        App.UpdateMgr.AddUpdate( UpdateProc );
        lastUpdateTimeMS = App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS;
    }

    /// <summary>
    /// Unhooks exactly what DoInit registered; the tournament dictionary and callback queues are
    /// left as they are.
    /// </summary>
    public override void DoDestroy()
    {
        App.UpdateMgr.RmvUpdate( UpdateProc );
        App.SocketMgr.RmListener( ResponseId.TOURNAMENT_LIST, OnRpTournamentList );
        App.SocketMgr.RmListener( ResponseId.TOURNAMENT_SUMMARY, OnRpTournamentSummary );
        App.SocketMgr.RmListener( ResponseId.TOURNAMENT_PLAYER_RANK_LIST, OnRpTournamentPlayerRankList );
        App.SocketMgr.RmListener( ResponseId.TOURNAMENT_ALLIANCE_RANK_LIST, OnRpTournamentAllianceRankList );
        App.SocketMgr.RmListener( ResponseId.TOURNAMENT_MEMBER_RANK_LIST, OnRpTournamentMemberRankList );
    }

    private Queue<Action<object>> GetCallbackQueue( string token )
    {
        return callbackDict[token];
    }

    public void RequestTournamentSummary( string tournamentId, TournamentCategory category, Action<object> callback )
    {
        // The callback is queued before sending; the final delegate given to SendProto removes the
        // oldest queued summary callback without calling it.
        GetCallbackQueue("summary").Enqueue( callback );

        var request = RequestVO.Create<RqTournamentSummary>();
        request.tournamentId = tournamentId;
        request.category = category;
        App.SocketMgr.SendProto( RequestId.H_GET_TOURNAMENT_SUMMARY, request.rqData.seqNum, request, true, null, () => 
        {
            GetCallbackQueue( "summary" ).Dequeue();
        } );
    }

    public void RequestTournamentTierRankPlayer( string tournamentId, Action<object> callback )
    {
        // Tier and total player rank requests share the player_ranks queue, so a reply of either
        // kind goes to whichever of them was queued first.
        GetCallbackQueue( "player_ranks" ).Enqueue( callback );

        var request = RequestVO.Create<RqTournamentPlayerRankList>();
        request.tournamentId = tournamentId;
        // false asks for the tier list; RequestTournamentTotalRankPlayer sends the same request
        // with true.
        request.isTotal = false;
        request.playerId = App.ProxyMgr.PlayerProxy.playerId;
        App.SocketMgr.SendProto( RequestId.H_GET_TOURNAMENT_PLAYER_RANK_LIST, request.rqData.seqNum, request, true, null, () => 
        {
            GetCallbackQueue( "player_ranks" ).Dequeue();
        } );
    }

    public void RequestTournamentTotalRankPlayer( string tournamentId, Action<object> callback )
    {
        GetCallbackQueue( "player_ranks" ).Enqueue( callback );

        var request = RequestVO.Create<RqTournamentPlayerRankList>();
        request.tournamentId = tournamentId;
        request.isTotal = true;
        request.playerId = App.ProxyMgr.PlayerProxy.playerId;
        App.SocketMgr.SendProto( RequestId.H_GET_TOURNAMENT_PLAYER_RANK_LIST, request.rqData.seqNum, request, true, null, () => 
        {
            GetCallbackQueue( "player_ranks" ).Dequeue();
        } );
    }

    public void RequestTournamentTierRankAlliance( string tournamentId, Action<object> callback )
    {
        GetCallbackQueue("alliance_ranks").Enqueue( callback );

        var request = RequestVO.Create<RqTournamentAllianceRankList>();
        request.tournamentId = tournamentId;
        request.isTotal = false;
        // Requires AllianceProxy.allianceInfo to be set, since its id is read directly.
        request.allianceId = App.ProxyMgr.AllianceProxy.allianceInfo.id;
        App.SocketMgr.SendProto( RequestId.H_GET_TOURNAMENT_ALLIANCE_RANK_LIST, request.rqData.seqNum, request, true, null, () => 
        {
            GetCallbackQueue( "alliance_ranks" ).Dequeue();
        } );
    }

    public void RequestTournamentTotalRankAlliance( string tournamentId, Action<object> callback )
    {
        // Shares the alliance_ranks queue with the tier request, with the same first-queued
        // matching as the player pair.
        GetCallbackQueue("alliance_ranks").Enqueue( callback );

        var request = RequestVO.Create<RqTournamentAllianceRankList>();
        request.tournamentId = tournamentId;
        request.isTotal = true;
        request.allianceId = App.ProxyMgr.AllianceProxy.allianceInfo.id;
        App.SocketMgr.SendProto( RequestId.H_GET_TOURNAMENT_ALLIANCE_RANK_LIST, request.rqData.seqNum, request, true, null, () => 
        {
            GetCallbackQueue( "alliance_ranks" ).Dequeue();
        } );
    }

    public void RequestTournamentMemberRank( string tournamentId, Action<object> callback )
    {
        GetCallbackQueue("member_ranks").Enqueue( callback );

        var request = RequestVO.Create<RqTournamentMemberRankList>();
        request.tournamentId = tournamentId;
        request.playerId = App.ProxyMgr.PlayerProxy.playerId;
        // Member ranks use their own queue and request id and carry only the player's id.
        App.SocketMgr.SendProto( RequestId.H_GET_TOURNAMENT_RANK_ALLIANCE_MEMBER, request.rqData.seqNum, request, true, null, () => 
        {
            GetCallbackQueue( "member_ranks" ).Dequeue();
        } );
    }

    private void OnRpTournamentList( object response )
    {
        var data = response as RpTournamentList;

        // The list is rebuilt from scratch on each reply; Dictionary.Add throws ArgumentException
        // if the reply repeats an id.
        this.tournaments.Clear();
        foreach( var t in data.list )
        {
            this.tournaments.Add( t.id, t );
        }

        // Posted after every rebuild, even when the contents are unchanged.
        App.EventMgr.Post( EventId.TournamentListUpdated, null );
    }

    /// <summary>
    /// Shows the screen loading overlay, then after one second hides it and runs doit, through a
    /// task executed by TaskMgr.
    /// </summary>
    private void WaitAndDo( System.Action doit )
    {
        App.GUIMgr.ShowScreenLoading( true );
        App.TaskMgr.Exec( DoCoroutine( 1.0f, () => 
        {
            App.GUIMgr.ShowScreenLoading( false );
            doit();
        } ) );
    }

    private IEnumerator DoCoroutine( float delay, Action doit )
    {
        yield return new WaitForSeconds( delay );
        doit();
    }

    /// <summary>
    /// Builds random rank data for each tournament whose stage is NOT_OPENED or CLOSED and skips
    /// the others. A second call throws, since fakeData.Add rejects a tournament id already
    /// present.
    /// </summary>
    private void GenerateFakeServerData()
    {
        foreach( var pair in this.tournaments )
        {
            var tournament = pair.Value;
            if( tournament.GetStage() == TournamentStage.NOT_OPENED ||
                tournament.GetStage() == TournamentStage.CLOSED )
            {
                var fd = new FakeServerData();
                // Unity's integer Range excludes its max: with 4 tiers, tier is 0 to 2, score is 1
                // to 49,999 and both ranks are 1 to 99.
                fd.tier = UnityEngine.Random.Range( 0, tournament.tierList.Count - 1 );
                fd.score = UnityEngine.Random.Range( 1, 50000 );
                fd.myTierRank = UnityEngine.Random.Range( 1, 100 );
                fd.myTotalRank = UnityEngine.Random.Range( 1, 100 );
                // Player tournaments fill the two player lists, and alliance tournaments fill the
                // two alliance lists plus member ranks; the other category's lists stay empty, so
                // their sort and numbering loops below do nothing.
                for( int i = 0; i < 100; ++i )
                {
                    if( tournament.category == TournamentCategory.TOURNAMENT_CATEGORY_PLAYER )
                    {
                        fd.tierPlayerRanks.Add( GenerateFakePlayer( i ) );
                        fd.totalPlayerRanks.Add( GenerateFakePlayer( i ) );
                    }
                    else if( tournament.category == TournamentCategory.TOURNAMENT_CATEGORY_ALLIANCE )
                    {
                        fd.tierAllianceRanks.Add( GenerateFakeAlliance( i ) );
                        fd.totalAllianceRanks.Add( GenerateFakeAlliance( i ) );
                        fd.memberRanks.Add( GenerateFakePlayer( i ) );
                    }
                }
                this.fakeData.Add( tournament.id, fd );

                // After sorting by descending score, the loops renumber rank from 1, replacing the
                // index-based rank set at generation.
                fd.tierPlayerRanks.Sort( PlayerRankComparer );
                fd.totalPlayerRanks.Sort( PlayerRankComparer );
                fd.memberRanks.Sort( PlayerRankComparer );

                fd.tierAllianceRanks.Sort( AllianceRankComparer );
                fd.totalAllianceRanks.Sort( AllianceRankComparer );

                for( int i = 0; i < fd.tierPlayerRanks.Count; ++i )
                {
                    fd.tierPlayerRanks[i].rank = i + 1;
                }

                for( int i = 0; i < fd.totalPlayerRanks.Count; ++i )
                {
                    fd.totalPlayerRanks[i].rank = i + 1;
                }

                for( int i = 0; i < fd.memberRanks.Count; ++i )
                {
                    fd.memberRanks[i].rank = i + 1;
                }

                for( int i = 0; i < fd.tierAllianceRanks.Count; ++i )
                {
                    fd.tierAllianceRanks[i].rank = i + 1;
                }

                for( int i = 0; i < fd.totalAllianceRanks.Count; ++i )
                {
                    fd.totalAllianceRanks[i].rank = i + 1;
                }
            }
        }
    }

    /// <summary>
    /// Sorts higher scores first by returning -1 when the left score is larger and 1 otherwise.
    /// </summary>
    private int PlayerRankComparer( TournamentPlayerRankInfo lhr, TournamentPlayerRankInfo rhr )
    {
        return lhr.score > rhr.score ? -1 : 1;
    }

    private int AllianceRankComparer( TournamentAllianceRankInfo lhr, TournamentAllianceRankInfo rhr )
    {
        return lhr.score > rhr.score ? -1 : 1;
    }

    private TournamentPlayerRankInfo GenerateFakePlayer( int idx )
    {
        var player = new TournamentPlayerRankInfo();
        player.name = RandomString( RandomInt( 3, 20 ), false );
        // RandomInt(1, 100) gives 1 to 99, so 50 of the 99 values give the player alliance details
        // and the rest get empty strings.
        if( RandomInt(1, 100) <= 50 )
        {
            player.allianceName = RandomString( RandomInt( 5, 12 ), false );
            player.allianceFlag = GenerateFakeBanner();
            player.allianceTag = RandomString( 3, true );
        }
        else
        {
            player.allianceName = string.Empty;
            player.allianceFlag = string.Empty;
            player.allianceTag = string.Empty;
        }
        player.rank = idx + 1;
        player.score = RandomInt( 1, 50000 );
        player.playerId = "test_player";
        // Camp comes from the values 0 to 2 cast to CampType.
        player.campType = (CampType)( RandomInt( 0, 3 ) );
        return player;
    }

    private TournamentAllianceRankInfo GenerateFakeAlliance( int idx )
    {
        var alliance = new TournamentAllianceRankInfo();
        alliance.allianceName = RandomString( RandomInt( 5, 12 ), false );
        alliance.rank = idx + 1;
        alliance.score = RandomInt( 1, 50000 );
        alliance.allianceFlag = GenerateFakeBanner();
        alliance.allianceCamp = (CampType)( RandomInt( 0, 3 ) );
        alliance.allianceTag = RandomString( 3, true );
        return alliance;
    }

    private string GenerateFakeBanner()
    {
        int bkmaxid = 5;
		int bmaxid = 9;
		int smaxid = 22;
		int dmaxid = 12;

        // Six random numbers joined with dashes; each is drawn from 0 to its max minus 2, so the
        // first runs from 0 to 3, giving strings like 3-10-7-0-20-4.
        string[] ids = new string[]
        {
            UnityEngine.Random.Range( 0, bkmaxid-1 ).ToString(),
            UnityEngine.Random.Range( 0, dmaxid-1 ).ToString(),
            UnityEngine.Random.Range( 0, bmaxid-1 ).ToString(),
            UnityEngine.Random.Range( 0, dmaxid-1 ).ToString(),
            UnityEngine.Random.Range( 0, smaxid-1 ).ToString(),
            UnityEngine.Random.Range( 0, dmaxid-1 ).ToString()
        };
        return string.Join( "-", ids );
    }

    /// <summary>
    /// Shared by every RandomString call and reset at each start, so ToString copies the result out
    /// before the next call reuses it.
    /// </summary>
    private static StringBuilder sb = new StringBuilder();
    private string RandomString( int len, bool capital )
    {
        int ci = capital ? 'A' : 'a';
        sb.Length = 0;
        for( int i = 0; i < len; ++i )
        {
            int ci2 = System.Convert.ToInt32( ci );
            // Offsets of 0 to 24 from 'a' or 'A' give letters a to y or A to Y; len 3 with capital
            // true could give QXB.
            ci2 += UnityEngine.Random.Range( 0, 25 );
            sb.Append( System.Convert.ToChar( ci2 ) );
        }
        return sb.ToString();
    }

    private int RandomInt( int min, int max )
    {
        return UnityEngine.Random.Range( min, max );
    }

    /// <summary>
    /// Does nothing when no callback is queued; a queued null is consumed without a call, which
    /// keeps later replies matched to later requests.
    /// </summary>
    private void InvokeCallback( string token, object obj )
    {
        Queue<Action<object>> queue = GetCallbackQueue( token );
        if( queue.Count > 0 )
        {
            Action<object> action = queue.Dequeue();
            if( action != null )
            {
                action( obj );
            }
        }
    }

    private void OnRpTournamentSummary( object response )
    {
        InvokeCallback( "summary", response );
    }

    private void OnRpTournamentPlayerRankList( object raw )
    {
        var data = raw as RpTournamentPlayerRankList;
        // Cuts the list at the first entry with a score of 0 or less, dropping it and everything
        // after: scores 500, 120, 0, 30 become 500, 120.
        for( int i = 0; i < data.rankList.Count; ++i )
        {
            if( data.rankList[ i ].score <= 0 )
            {
                data.rankList.RemoveRange( i, data.rankList.Count - i );
                break;
            }
        }
        InvokeCallback( "player_ranks", data );
    }

    private void OnRpTournamentAllianceRankList( object response )
    {
        var data = response as RpTournamentAllianceRankList;
        for( int i = 0; i < data.rankList.Count; ++i )
        {
            if( data.rankList[i].score <= 0 )
            {
                data.rankList.RemoveRange( i, data.rankList.Count - i );
                break;
            }
        }
        // response is the same object as data, so the callback sees the truncated list.
        InvokeCallback( "alliance_ranks", response );
    }

    private void OnRpTournamentMemberRankList( object response )
    {
        var data = response as RpTournamentMemberRankList;
        for( int i = 0; i < data.rankList.Count; ++i )
        {
            if( data.rankList[ i ].score <= 0 )
            {
                data.rankList.RemoveRange( i, data.rankList.Count - i );
                break;
            }
        }
        InvokeCallback( "member_ranks", response );
    }

    private void UpdateProc()
    {
        // Reading and replacing lastUpdateTimeMS first makes consecutive calls cover adjacent
        // windows [last, now), so each crossing is seen once.
        ulong now = App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS;
        ulong last = this.lastUpdateTimeMS;
        this.lastUpdateTimeMS = now;

        foreach( var pair in tournaments )
        {
            // Tournament times are scaled by 1000 to milliseconds: with last 10,000, now 10,016
            // and openAt 10, ot is 10,000 and lies in the window, so the event posts.
            ulong vt = (ulong)(pair.Value.visibleAt * 1000L);
            ulong ot = (ulong)(pair.Value.openAt * 1000L);
            ulong ct = (ulong)(pair.Value.closeAt * 1000L);

            if( ( last <= vt && vt < now ) || ( last <= ot && ot < now ) || ( last <= ct && ct < now )  )
            {
                App.EventMgr.Post( EventId.TournamentListUpdated, null );
                // One post covers all tournaments, so the loop stops at the first crossing.
                break;
            }
        }
    }

    /// <summary>
    /// Container for one tournament's generated data; its lists start empty so the generator can
    /// add to them directly.
    /// </summary>
    public class FakeServerData
    {
        public int tier;
        public int score;
        public int myTierRank;
        public int myTotalRank;
        public List<TournamentPlayerRankInfo> tierPlayerRanks = new List<TournamentPlayerRankInfo>();
        public List<TournamentPlayerRankInfo> totalPlayerRanks = new List<TournamentPlayerRankInfo>();
        public List<TournamentAllianceRankInfo> tierAllianceRanks = new List<TournamentAllianceRankInfo>();
        public List<TournamentAllianceRankInfo> totalAllianceRanks = new List<TournamentAllianceRankInfo>();
        public List<TournamentPlayerRankInfo> memberRanks = new List<TournamentPlayerRankInfo>();
    }
}
