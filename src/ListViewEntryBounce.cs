/*
 * Snaps a scroll view so that one list entry lines up with a marker object, and reports which
 * entry sits under that marker. Awake hooks the scroll view's drag-finished, momentum and
 * late-update events. When momentum falls to the threshold, Checkpoint stops it and springs the
 * content toward the nearest entry's aligned point. Each late update recomputes the focused entry
 * and fires exit then enter callbacks when it changes. JumpToEntry moves the content at once
 * instead of springing, and every position is read from the list view's item ranges, scanned in
 * ascending offset order.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(ScrollView))]
[RequireComponent(typeof(ListView))]
public class ListViewEntryBounce : MonoBehaviour {
	/// <summary>
	/// Left and Right fit horizontal lists, Top and Bottom vertical ones, and Center fits both; the
	/// value indexes alignFactors, so this order must match that table.
	/// </summary>
	public enum BonuceAlignType {
		Center,

		Left,
		Right,
		Top,
		Bottom
	}

    /// <summary>
    /// Each receives an entry index; UpdateCurrentFocusEntry invokes the exited callback before the
    /// entered one.
    /// </summary>
    public Action<int> onEntryEntered = null;
    public Action<int> onEntryExited = null;

	public GameObject alignRoot = null;
	public BonuceAlignType alignType = BonuceAlignType.Center;

    [NonSerialized]
    public float momentumThreshold = 0.001f;

    public BonuceAlignType AlignType
	{
		get
		{
			return alignType;
		}
		// The setter asserts the value suits the scroll axis, but assigning the public field
		// directly skips that check.
		set
		{
			alignType = value;

			if (isHorizontal) {
				Utils.Assert(alignType == BonuceAlignType.Left ||
					alignType == BonuceAlignType.Right ||
					alignType == BonuceAlignType.Center, string.Empty);
			} else {
				Utils.Assert(alignType == BonuceAlignType.Top ||
					alignType == BonuceAlignType.Bottom ||
					alignType == BonuceAlignType.Center, string.Empty);
			}
		}
	}

	private void Awake()
	{
		// The null check makes the lookups and event subscriptions run only once.
		if (null == scrollView) {
			scrollView = GetComponent<ScrollView>();
			// The panel no longer pulls content back inside its bounds, which leaves the spring as
			// the only correction; Checkpoint asserts this stays off.
			scrollView.restrictWithinPanel = false;

			Utils.Assert(scrollView.movement == UIScrollView.Movement.Horizontal ||
				scrollView.movement == UIScrollView.Movement.Vertical, string.Empty);

			isHorizontal = scrollView.movement == UIScrollView.Movement.Horizontal;

            listView = GetComponent<ListView>();

            scrollView.onDragFinished += Checkpoint;
            scrollView.onMomentumMove += Checkpoint;

            scrollView.onLateUpdate += OnScrollViewLateUpdate;
		}
	}

	private void OnDestroy()
	{
		if (null != scrollView) {
			scrollView.onDragFinished -= Checkpoint;
			scrollView.onMomentumMove -= Checkpoint;

			scrollView.onLateUpdate -= OnScrollViewLateUpdate;
		}
	}

	public void JumpToEntry(int index)
	{
		StopMomentum();

		var itemRanges = listView.ItemRanges;
		Utils.Assert(null != itemRanges && index >= 0 && index < itemRanges.Count, string.Empty);

		// Example: offset 200, length 100, Center gives 250; Left gives 200.1.
		var targetPos = itemRanges[index].offset +
			itemRanges[index].length * alignFactors[(int)alignType];

		var fromPos = LocalFocusOffset;

		var relativeOffset = targetPos - fromPos;

		// Horizontal content moves by -offset so the marker's local x rises by offset; vertical
		// content moves by +offset because the focus uses negated y.
		scrollView.MoveRelative(isHorizontal ?
			new Vector3(-relativeOffset, 0, 0) :
			new Vector3(0, relativeOffset, 0));

        // Fires the callbacks now instead of waiting for the next late update.
        UpdateCurrentFocusEntry();
    }

	private void Checkpoint()
	{
        Utils.Assert(!scrollView.restrictWithinPanel, string.Empty);

		// Runs on every momentum step, so the bounce starts on the first step that reaches the
		// threshold.
		var threshold = Mathf.Max(momentumThreshold, Mathf.Epsilon);
		if (scrollView.currentMomentum.magnitude <= threshold) {
			StopMomentum();
			StartBounceMovement();
		}
	}

	private void StopMomentum()
	{
		scrollView.currentMomentum = Vector3.zero;
		scrollView.DisableSpring();
	}

	private void StartBounceMovement()
	{
		// No bounce happens when the content cannot scroll on this axis, when there is no marker,
		// or when the list is empty. CalculateTargetBouncePosition reads itemRanges[0], so it
		// needs at least one range.
		if (isHorizontal && !scrollView.shouldMoveHorizontally)
			return;
		if (!isHorizontal && !scrollView.shouldMoveVertically)
			return;

		if (null == alignRoot)
			return;

		if (null == listView.ItemRanges || listView.ItemRanges.Count <= 0)
			return;

		var targetPos = CalculateTargetBouncePosition();
		// Rounding keeps the final position on whole units.
		targetPos.x = Mathf.Round(targetPos.x);
		targetPos.y = Mathf.Round(targetPos.y);

		SpringPanel.Begin(scrollView.panel.gameObject, targetPos, 13.0f).strength = 8.0f;
    }

	private int CalculateFocusingIndex()
	{
		if (null == alignRoot)
			return -1;

        var itemRanges = listView.ItemRanges;
        if (null == itemRanges)
            return -1;

        var localFocusOffset = LocalFocusOffset;
		var cnt = itemRanges.Count;
		// Both ends are inclusive, so a focus on a shared edge picks the earlier entry. Any gap
		// between entries returns -1, and the loop exits early once entries lie past the focus.
		for (int i = 0; i < cnt; i++) {
			var range = itemRanges[i];
			if (range.offset <= localFocusOffset &&
				range.offset + range.length >= localFocusOffset) {
				return i;
			} else if (range.offset > localFocusOffset) {
				break;
			}
		}

		return -1;
	}

	private float LocalFocusOffset
	{
		get
		{
			// The marker's world position is mapped into scroll-view local space; y is negated so
			// vertical offsets share the sign used by JumpToEntry.
			var localFocusPos = scrollView.transform.InverseTransformPoint(alignRoot.transform.position);
			if (isHorizontal) {
				return localFocusPos.x;
			} else {
				return -localFocusPos.y;
			}
		}
	}

	private Vector3 CalculateTargetBouncePosition()
	{
		Utils.AssertNotNull(alignRoot);

		float localFocusOffset = LocalFocusOffset;

		Vector3 localPos = scrollView.transform.localPosition;

        var itemRanges = listView.ItemRanges;

		float targetPosition = 0.0f;

		int targetIndex = -1;

		// A focus before the first entry or after the last one clamps to that end.
		if (localFocusOffset < itemRanges[0].offset) {

			targetIndex = 0;

		} else if (localFocusOffset > itemRanges[itemRanges.Count - 1].offset + itemRanges[itemRanges.Count - 1].length) {

			targetIndex = itemRanges.Count - 1;

		} else {

			for (int ii = itemRanges.Count, i = 0; i < ii; i++) {
				if (itemRanges[i].offset <= localFocusOffset &&
					itemRanges[i].offset + itemRanges[i].length >= localFocusOffset) {

					targetIndex = i;
					break;

				} else if (itemRanges[i].offset > localFocusOffset) {

					// Because of the clamp above, the focus lies at or past the first entry's
					// offset, so a gap is only found when i is at least 1.
					var prevItemRange = itemRanges[i - 1];
                    float prevPositionOffset = itemRanges[i - 1].offset + itemRanges[i - 1].length * alignFactors[(int)alignType];
					float nextPositionOffset = itemRanges[i].offset + itemRanges[i].length * alignFactors[(int)alignType];
					// Example with Center: the previous entry has offset 0 and length 100, so its
					// point is 50; the next has offset 120 and length 100, so its point is 170.
					// For a focus at 105 the distances are 55 and 65, so the previous entry wins,
					// and ties also go to it.
					var isPrevElementCloser = Math.Abs(prevPositionOffset - localFocusOffset)
                        <= Math.Abs(nextPositionOffset - localFocusOffset);

					targetIndex = isPrevElementCloser ? i - 1 : i;

					break;
				}
			}
		}

		Utils.Assert(targetIndex >= 0, string.Empty);
		targetPosition = itemRanges[targetIndex].offset +
			itemRanges[targetIndex].length * alignFactors[(int)alignType];

		// The result is a new local position for the scroll view, shifted by the same signs as in
		// JumpToEntry.
		var delta = targetPosition - localFocusOffset;

		if (isHorizontal)
			return new Vector3(localPos.x - delta, localPos.y, localPos.z);
		else
			return new Vector3(localPos.x, localPos.y + delta, localPos.z);
	}

	protected bool isHorizontal;
	protected ScrollView scrollView;

    protected ListView listView;

    private int currentFocusEntry = -1;
    public int CurrentFocusEntry { get { return currentFocusEntry; } }

    private void UpdateCurrentFocusEntry()
    {
        // Callbacks fire only on a change, and an index of -1 (no entry) is never passed to them.
        var focusEntry = CalculateFocusingIndex();
        if (focusEntry != currentFocusEntry) {
            var exitedEntry = currentFocusEntry;
            currentFocusEntry = focusEntry;

            if (exitedEntry >= 0 && null != onEntryExited) {
                onEntryExited(exitedEntry);
            }

            if (currentFocusEntry >= 0 && null != onEntryEntered) {
                onEntryEntered(currentFocusEntry);
            }
        }
    }

    private void OnScrollViewLateUpdate()
    {
        // NOTE: Since the panel's LateUpdate will clamp scrollview position,
        // it's safe to ignore spring panel performed in current frame.

        if (!Application.isPlaying)
            return;

        UpdateCurrentFocusEntry();
    }

	/// <summary>
	/// Each factor is the fraction of an entry's length where its aligned point sits, measured from
	/// the entry's offset.
	/// </summary>
	private static float[] alignFactors = new float[]{
		0.5f,	// Center
		0.001f,	// Left
		0.999f,	// Right
		0.001f,	// Top
		0.999f	// Bottom
	};
}
