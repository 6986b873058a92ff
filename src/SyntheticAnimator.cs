/*
 * Plays frame-by-frame sprite animations on a SpriteRenderer without a Unity Animator, and is
 * driven by explicit Tick calls. Each FilmInfo becomes a private Film that keeps its own playhead:
 * the current frame index, the absolute time, and the distances to the previous and next frame
 * stamps. Play seeks the chosen film to a clamped normalized time. Tick advances the current film
 * by the speed-scaled delta, through either the looping or the non-looping step. The renderer's
 * sprite is rewritten only on a seek or when a step crosses a frame boundary, so ticks that stay
 * inside one frame assign nothing.
 */
#region

using System;
using UnityEngine;

#endregion

public class SyntheticAnimator
{
    #region members

    private SpriteRenderer _render;

    /// <summary>
    /// Film whose frame is shown; it starts as the first entry and changes only when Play is given
    /// a name that exists in _films.
    /// </summary>
    private Film _curFilm;

    private Film[] _films;

    private Func<string, Sprite> spriteDataFetcher;

    /// <summary>
    /// Multiplier applied to every Tick delta; a negative value makes ticks move the playhead
    /// backwards, which both stepping methods accept.
    /// </summary>
    private float _speed = 1.0f;

    public float speed
    {
        get { return _speed; }
        set { _speed = value; }
    }

    public float normalizedTime
    {
        // Absolute time divided by the current film's duration, so 0 at the start and 1 at the
        // end; e.g. 0.15 s into a 0.3 s film gives 0.5.
        get { return this._curFilm.NormalizedTime; }
    }

    #endregion


    #region functions

    public SyntheticAnimator(SpriteRenderer render, FilmInfo[] infos)
    {
        // At least one film is required because the first one becomes current right away.
        Utils.Assert(infos.Length > 0);

        this._render = render;

        this._films = new Film[infos.Length];
        for (var i = 0; i < infos.Length; i++)
        {
            this._films[i] = new Film(infos[i]);
        }

        this._curFilm = this._films[0];

        // Shows the first film's frame at time zero, since each Film constructor seeks to 0.
        SwapInSpriteData();
    }

    /// <summary>
    /// The int argument is ignored; only the name and the time are used.
    /// </summary>
    public void Play(string filmName, int unused, float normalizedTime)
    {
        DoPlayFilm(filmName, normalizedTime);
    }

    public float CurAnimationDuration(int unused)
    {
        return this._curFilm.Duration;
    }

    /// <summary>
    /// Linear search by name; an unknown name is logged and reported as a zero duration.
    /// </summary>
    public float GetAnimationDuration(string filmName)
    {
        foreach (var film in _films)
        {
            if (film.Name == filmName)
            {
                return film.Duration;
            }
        }
        Debug.LogError("animation clip not exist! : " + filmName);
        return 0.0f;
    }

    public string CurAnimationName(int unused)
    {
        return this._curFilm.Name;
    }

    public void Tick(float dt)
    {
        DoTick(dt);
    }

    #endregion

    #region implements

    private void SwapInSpriteData()
    {
        // A null renderer is allowed: playback state still advances, and only the sprite write is
        // skipped.
        if (null != _render)
        {
            _render.sprite = this._curFilm.GetCurShowFrameSprite();
        }
    }

    private void DoPlayFilm(string filmName, float normalizedTime)
    {
        // Clamps into [0, 1], e.g. 1.4 becomes 1 and seeks to the last frame.
        normalizedTime = Math.Max(0f, normalizedTime);
        normalizedTime = Math.Min(1f, normalizedTime);

        // Playing the current film's name again skips the search but still reseeks, so the film
        // jumps to the given time.
        if (filmName != this._curFilm.Name)
        {
            Film film = null;
            foreach (var it in this._films)
            {
                if (it.Name == filmName)
                {
                    film = it;
                    break;
                }
            }
            // With an unknown name the current film, its time and the sprite all stay as they
            // were.
            if (film == null)
            {
                Debug.LogError("animation clip not exist! : " + filmName);
                return;
            }
            this._curFilm = film;
        }

        // Converts the normalized time to seconds, e.g. 0.5 of a 0.3 s film seeks to 0.15 s.
        this._curFilm.ManipulateAbsoluteTime(normalizedTime * this._curFilm.Duration);

        SwapInSpriteData();
    }

    private void DoTick(float dt)
    {
        var deltaTime = dt * _speed;
        var refreshRender = false;

        // Only the current film advances; other films keep their playheads until Play switches to
        // them and reseeks.
        if (this._curFilm.Loop)
        {
            refreshRender = this._curFilm.AddDeltaTime_Loop(deltaTime);
        }
        else
        {
            refreshRender = this._curFilm.AddDeltaTime_NonLoop(deltaTime);
        }

        // The steppers return true only when the frame index was recomputed, which is the only
        // time the sprite can change.
        if (refreshRender)
        {
            SwapInSpriteData();
        }
    }

    #endregion

    #region definitions

    public class FilmInfo
    {
        public string name;

        public string[] frameNameArr;

        public float[] frameStampArr;

        public SpriteDetail[] frameSpriteDetailArr;

        public bool loop;

        public float duration;

        public int frameLen;

        public FilmInfo()
        {
        }

        /// <summary>
        /// Frame i is shown from frameStampArr[i] up to the next stamp, and the last stamp marks
        /// the end of the film.
        /// </summary>
        public FilmInfo(string name, string[] frameNameArr, float[] frameStampArr, SpriteDetail[] sprDetailArr, bool loop)
        {
            Utils.Assert(0.0f == frameStampArr[0]);
            // At least two stamps are needed so the final stamp can serve as the duration and
            // frameStampArr[1] exists for SyncAbsoluteTime.
            Utils.Assert(frameNameArr.Length > 1 && frameStampArr.Length > 1 && sprDetailArr.Length > 1 && frameNameArr.Length == frameStampArr.Length &&
                         frameNameArr.Length == sprDetailArr.Length);

            this.name = name;
            this.frameNameArr = frameNameArr;
            this.frameStampArr = frameStampArr;
            this.frameSpriteDetailArr = sprDetailArr;
            this.frameLen = frameNameArr.Length;
            // E.g. stamps {0, 0.1, 0.2, 0.3} give a duration of 0.3.
            this.duration = frameStampArr[frameNameArr.Length - 1];
            this.loop = loop;
        }
    }

    public class SpriteDetail
    {
        public Sprite spr;

        public float left;

        public float top;

        public float width;

        public float height;

        public float pivotX;

        public float pivotY;
    }

    /// <summary>
    /// Playback state for one FilmInfo; the FilmInfo itself is only read here.
    /// </summary>
    private class Film
    {
        private FilmInfo _baseInfo;
        private int _index;
        private float _absoluteTime;
        /// <summary>
        /// _delta2PrevFrame is the time since the current frame's stamp and _delta2NextFrame the
        /// time left until the next stamp; together they let short steps skip the frame search.
        /// </summary>
        private float _delta2PrevFrame;
        private float _delta2NextFrame;

        public Film(FilmInfo info)
        {
            this._baseInfo = info;

            ManipulateAbsoluteTime(0f);
        }

        public string Name
        {
            get { return this._baseInfo.name; }
        }

        public bool Loop
        {
            get { return this._baseInfo.loop; }
        }

        public float Duration
        {
            get { return this._baseInfo.duration; }
        }

        public float NormalizedTime
        {
            get { return this._absoluteTime / this.Duration; }
        }

        /// <summary>
        /// The index is reset to 0 before SyncAbsoluteTime so the search starts from a defined
        /// frame, and the time is clamped to [0, Duration].
        /// </summary>
        public void ManipulateAbsoluteTime(float absoluteTime)
        {
            this._absoluteTime = absoluteTime;
            this._index = 0;
            this._absoluteTime = this._absoluteTime < 0f ? 0f : this._absoluteTime;
            this._absoluteTime = this._absoluteTime > this.Duration ? this.Duration : this._absoluteTime;
            SyncAbsoluteTime();
        }

        public bool AddDeltaTime_NonLoop(float deltaTime)
        {
            // These bounds keep the new time inside [0, Duration]: e.g. at 0.28 of a 0.3 s film, a
            // delta of 0.1 is cut to 0.02.
            var leftBound = 0.0f - _absoluteTime;
            var rightBound = _baseInfo.duration - _absoluteTime;
            deltaTime = deltaTime < leftBound ? leftBound : deltaTime;
            deltaTime = deltaTime > rightBound ? rightBound : deltaTime;

            // A zero delta after clamping means the playhead sits at an end and can move no
            // further that way, so nothing changes.
            if (0.0f == deltaTime)
            {
                return false;
            }

            // The step stays within the current frame when it is shorter than the distance to the
            // neighbouring stamp; reaching that stamp exactly falls through to a resync.
            if ((deltaTime < 0.0f && -deltaTime < this._delta2PrevFrame) || (deltaTime > 0.0f && deltaTime < this._delta2NextFrame))
            {
                this._absoluteTime += deltaTime;
                this._delta2PrevFrame += deltaTime; //delta2PrevFrame == distance to prev frame
                this._delta2NextFrame -= deltaTime; // delta2NextFrame == distance to next frame
                return false;
            }
            else
            {
                this._absoluteTime += deltaTime;
                SyncAbsoluteTime();
            }

            return true;
        }

        public bool AddDeltaTime_Loop(float deltaTime)
        {
            if ((deltaTime < 0.0f && -deltaTime < this._delta2PrevFrame) || (deltaTime > 0.0f && deltaTime < this._delta2NextFrame))
            {
                this._absoluteTime += deltaTime;
                this._delta2PrevFrame += deltaTime; //delta2PrevFrame == distance to prev frame
                this._delta2NextFrame -= deltaTime; // delta2NextFrame == distance to next frame
                return false;
            }

            // Wraps time back into the film: with duration 0.3, a time of 0.35 becomes 0.05, and
            // -0.3 becomes 0.3, which resolves to the last frame.
            this._absoluteTime += deltaTime;
            if (this._absoluteTime < 0.0f)
            {
                var integratedTime = (int)((-this._absoluteTime) / this.Duration);
                this._absoluteTime += (integratedTime + 1) * this.Duration;
            }
            else if (this._absoluteTime > this.Duration)
            {
                var integratedTime = (int)((this._absoluteTime) / this.Duration);
                this._absoluteTime -= (integratedTime ) * this.Duration;
            }

            SyncAbsoluteTime();
            return true;
        }

        public string GetCurShowFrameName()
        {
            return this._baseInfo.frameNameArr[this._index];
        }

        public Sprite GetCurShowFrameSprite()
        {
            return this._baseInfo.frameSpriteDetailArr[this._index].spr;
        }

        public SpriteDetail GetCurShowFrameDetail()
        {
            return this._baseInfo.frameSpriteDetailArr[this._index];
        }

        private void SyncAbsoluteTime()
        {
            // An exact end time shows the last frame, which the search loop below would never pick
            // because no stamp is later than the duration.
            if (_absoluteTime == this.Duration)
            {
                // for some trick
                this._index = this._baseInfo.frameLen - 1;
                this._delta2PrevFrame = 0f;
                this._delta2NextFrame = this._baseInfo.frameStampArr[1];
            }
            else
            {
                // Finds the first stamp later than the time; e.g. stamps {0, 0.1, 0.2, 0.3} and
                // time 0.15 stop at i = 2, giving frame 1 with 0.05 s to either side.
                for (var i = 1; i < this._baseInfo.frameLen; i++)
                {
                    if (this._absoluteTime < this._baseInfo.frameStampArr[i])
                    {
                        this._index = i - 1;
                        break;
                    }
                }

                this._delta2PrevFrame = this._absoluteTime - this._baseInfo.frameStampArr[this._index];
                this._delta2NextFrame = this._baseInfo.frameStampArr[this._index + 1] - this._absoluteTime;
            }
        }
    }

    #endregion
}
